// Stand-in for the NeuroExplorer.Data library, which no registry serves: only the members CybeNix
// calls, written from the public description of the .nex file format.
using System.Collections.Generic;

namespace NeuroExplorer.Data
{
    /// <summary>
    /// A waveform variable: one waveform of NPointsWave A/D values per time stamp, all back to back
    /// in Values. Millivolts = value * ADtoMV + MVOfffset.
    /// </summary>
    public class Waveform : Event
    {
        /// <summary>Sampling frequency of the waveform points, in Hz.</summary>
        public double WFrequency { get; set; }

        public int NPointsWave { get; set; }

        public List<short> Values { get; set; }

        public double ADtoMV { get; set; }

        public double MVOfffset { get; set; }
    }
}
