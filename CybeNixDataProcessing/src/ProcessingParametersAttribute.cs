using System;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Attribyte for processing parameters
    /// </summary>
    public class ProcessingParametersAttribute : Attribute
    {
        protected AnalysesType analysisType;
        /// <summary>
        /// Gets the analusis type to which the parameter belongs
        /// </summary>
        public AnalysesType AnalysisType
        {
            get { return analysisType; }
        }

        /// <summary>
        /// -1 is the sentinel for parameters shared by all algorithms of the analysis.
        /// IsForSpecificAlgo is true for any other value, including other negative values.
        /// </summary>
        protected sbyte specifiAlgo;
        /// <summary>
        /// Gets whether the parameters is for specific detection algorithm or not
        /// </summary>
        public bool IsForSpecificAlgo
        {
            get { return specifiAlgo != -1; }
        }

        /// <summary>
        /// Gets or sets the specific detection algorithm to which the parameters belong
        /// </summary>
        public sbyte SpecificAlgo
        {
            get { return specifiAlgo; }
            set { specifiAlgo = value; }
        }

        protected bool determinesSpecParams;
        /// <summary>
        /// Gets or sets whether the parameters determine the algorithm specific parameters or not
        /// </summary>
        public bool DeterminesSpecParams
        {
            get { return this.determinesSpecParams; }
            set { this.determinesSpecParams = value; }
        }

        /// <summary>
        /// Initialize new instance of <see cref="ProcessingParametersAttribute"/> class
        /// </summary>
        /// <param name="t"></param>
        public ProcessingParametersAttribute(AnalysesType t)
        {
            this.analysisType = t;
            // By default the parameters belong to no specific algorithm and do not determine
            // algorithm-specific parameters. The named arguments SpecificAlgo and
            // DeterminesSpecParams override this.
            this.specifiAlgo = -1;
            this.determinesSpecParams = false;
        }
    }
}
