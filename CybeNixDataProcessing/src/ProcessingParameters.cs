/*
 * Bundles the artifact, spike, burst and network-burst detection settings into one serializable
 * object with a generic clonable/equatable base.
 */
using System;

using CybeNix.Common;
using CybeNix.DataProcessing;

namespace CybeNix.DataProcessing
{
    [Serializable]
    public class ProcessingParameters:ClonableEquatableSerializableClass<ProcessingParameters>
    {
        /// <summary>
        /// Each instance gets fresh settings objects, so no settings object is shared between
        /// ProcessingParameters instances unless a setter assigns the same one to both;
        /// NetBurstDetSettings, for one, fills itself from ConstAlgorithms.NetBurstDetDefault.
        /// </summary>
        public ProcessingParameters()
        {
            artifactDetParams = new ArtifactDetSettings();
            spikeDetParams = new SpikeDetSettings();
            burstDetParams = new BurstDetSettings();
            netBurstDetParams = new NetBurstDetSettings();
        }

        ArtifactDetSettings artifactDetParams;
        public ArtifactDetSettings ArtifactDetParams
        {
            get { return artifactDetParams; }
            set { artifactDetParams = value; }
        }

        SpikeDetSettings spikeDetParams;
        public SpikeDetSettings SpikeDetParams
        {
            get { return spikeDetParams; }
            set { spikeDetParams = value; }
        }

        BurstDetSettings burstDetParams;
        public BurstDetSettings BurstDetParams
        {
            get { return burstDetParams; }
            set { burstDetParams = value; }
        }

        NetBurstDetSettings netBurstDetParams;
        public NetBurstDetSettings NetBurstDetParams
        {
            get { return netBurstDetParams; }
            set { netBurstDetParams = value; }
        }
    }
}
