using System;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Represents the settings of the burst detection algorithms
    /// </summary>
    [Serializable]
    public class BurstDetSettings : ClonableEquatableSerializableClass<BurstDetSettings>
    {
        #region Members
        /// <summary>
        /// This initializer is overwritten by the constructor with the scheduled default.
        /// </summary>
        private bool isScheduled = false;
        /// <summary>
        /// Gets or sets whether the burst detection is scheduled or not
        /// </summary>
        public bool IsScheduled
        {
            get { return this.isScheduled; }
            set { this.isScheduled = value; }
        }

        private short minNoOfIntraSpks;
        /// <summary>
        /// Gets or sets the minimum number of intra burst spikes in a burst
        /// </summary>
        public short MinNoOfIntraSpks
        {
            get { return minNoOfIntraSpks; }
            set { minNoOfIntraSpks = value; }
        }

        /// <summary>
        /// Held as short, so the maximum intra-burst interval cannot exceed 32767 in the unit the
        /// detector uses.
        /// </summary>
        private short maxIntraIsi;
        /// <summary>
        /// Gets or sets the maximum time between two intra-burst spikes
        /// </summary>
        public short MaxIntraIsi
        {
            get { return maxIntraIsi; }
            set { maxIntraIsi = value; }
        }

        /// <summary>
        /// The property is marked Obsolete, so any code using it gets a compiler warning. The
        /// constructor assigns the field to avoid that warning, and the value is still initialised
        /// and stored.
        /// </summary>
        private float burstingRateThr;
        /// <summary>
        /// Gets the bursting rate threshold
        /// </summary>
        [Obsolete]
        public float BurstingRateThr
        {
            get { return this.burstingRateThr; }
            set { this.burstingRateThr = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes new instance of <see cref="BurstDetSettings"/> class
        /// </summary>
        public BurstDetSettings()
        {
            this.isScheduled = ConstAlgorithms.BurstDetDefault.SCHEDULED;
            this.minNoOfIntraSpks = ConstAlgorithms.BurstDetDefault.MINUMUN_INTRABURST_SPIKES;
            this.maxIntraIsi = ConstAlgorithms.BurstDetDefault.MAXIMUM_INTRABURST_ISI;
            this.burstingRateThr = ConstAlgorithms.BurstDetDefault.BURSTING_RATE_THRESHOLD;
        }
        #endregion
    }
}
