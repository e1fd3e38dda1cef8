/*
 * Names the results the analyses can produce; each member's ResultAttribute gives its display
 * name, a short code, the analysis it comes from, and whether raw data is needed.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;

using CybeNix.DataStorage;
using CybeNix.Devices;
using System.Xml.Serialization;


namespace CybeNix.GUI.Forms
{
    public enum ResultItem
    {
        /// <summary>
        /// Both spike results share SpikeDetection as their base analysis.
        /// </summary>
        [ResultAttribute("Spikes Time Stamps", "SpkTs", BaseAnalysis = AnalysesType.SpikeDetection)]
        SpikesTimeStamps, 
        /// <summary>
        /// Only SpikesWaveforms sets IsRawNeeded.
        /// </summary>
        [ResultAttribute("Spikes Waveforms", "SpkWf", BaseAnalysis = AnalysesType.SpikeDetection, IsRawNeeded = true)]
        SpikesWaveforms,
        /// <summary>
        /// none carries no ResultAttribute.
        /// </summary>
        none

    }
    
}
