using System;
using System.Collections.Generic;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Represents the setting of artifact detection
    /// </summary>
    [Serializable]
    public class ArtifactDetSettings: ClonableEquatableSerializableClass<ArtifactDetSettings>
    {
        #region Members
        private bool isScheduled;
        /// <summary>
        /// Gets or sets whether the artifact detection is scheduled or not
        /// </summary>
        public bool IsScheduled
        {
            get { return this.isScheduled; }
            set { this.isScheduled = value; }
        }

        private ArtifactDetectionAlgorithm algorithm;
        /// <summary>
        /// Gets or sthe artifact detection algorithm
        /// </summary>
        public ArtifactDetectionAlgorithm Algorithm
        {
            get { return this.algorithm; }
            set { this.algorithm = value; }
        }
        
        /// <summary>
        /// Keys are channel coordinates, so lookups depend on ChCoord equality. The constructor
        /// supplies an empty dictionary, but the setter also accepts null.
        /// </summary>
        private Dictionary<ChCoord, float> referenceChs;
        /// <summary>
        /// Gets or sets the reference channels used for artifact detection
        /// </summary>
        public Dictionary<ChCoord, float> ReferenceChs
        {
            get { return this.referenceChs; }
            set { this.referenceChs = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes new instance of <see cref="ArtifactDetSettings"/> class
        /// </summary>
        public ArtifactDetSettings()
        {
            this.isScheduled = ConstAlgorithms.ArtifactDetDefault.SCHEDULED;
            // The enum cast does not check that the default constant is a defined
            // ArtifactDetectionAlgorithm member; any integral value passes.
            this.algorithm = (ArtifactDetectionAlgorithm)ConstAlgorithms.ArtifactDetDefault.DEFAULT_ALGORITHM;
            this.referenceChs = new Dictionary<ChCoord, float>();
        }
        #endregion
    }
}
