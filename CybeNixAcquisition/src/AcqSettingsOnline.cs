using System;

using CybeNix.Common;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Contains online-only procedure settings.
    /// </summary>
    [Serializable]
    public struct AcqSettingsOnline
    {
        /// <summary>
        /// No constructor sets these fields, so a new or default instance is not aluminum and not
        /// in test mode.
        /// </summary>
        bool isAluminumChip;

        /// <summary>
        /// Gets or sets whether the acquired chip is aluminum-based.
        /// </summary>
        public bool IsAluminumChip
        {
            get { return this.isAluminumChip; }
            set { this.isAluminumChip = value; }
        }

        bool testMode;

        /// <summary>
        /// Gets or sets if the acquisition procedure should run in test mode
        /// (see <see cref="AcqTestSettings"/>).
        /// </summary>
        public bool TestMode
        {
            get { return this.testMode; }
            set { this.testMode = value; }
        }
    }
}
