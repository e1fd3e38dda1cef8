using System;
using System.Windows.Forms;

using ZedGraph;

using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;

using CybeNix.GUI.UserControls;
using CybeNix.GUI.Forms;

namespace CybeNix.GUI.UserControls
{
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        #region Private struct: ChannelData
        /// <summary>
        /// Groups per-channel coordinates, indices, samples and spike channel tags. Its fields are arrays,
        /// so copying the struct shares the same arrays rather than duplicating them.
        /// </summary>
        private struct ChannelData
        {
            public ChCoord[] channelCoords;
            public int[] channelIndices;
            public double[][] samples;
            public ushort[] spikeChTags;
        }
        #endregion //Private struct: ChannelData
    }
}
