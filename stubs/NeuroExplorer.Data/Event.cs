// Stand-in for the NeuroExplorer.Data library, which no registry serves: only the members CybeNix
// calls, written from the public description of the .nex file format.
using System.Collections.Generic;

namespace NeuroExplorer.Data
{
    /// <summary>An event variable: a name and its time stamps, in ticks of the file's time stamp frequency.</summary>
    public class Event
    {
        public string Name { get; set; }

        public List<int> Timestamps { get; set; }
    }
}
