using System;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Attribute for specifying analysis types
    /// </summary>
    public class AnalysisAttribute : Attribute
    {
        /// <summary>
        /// Both values are fixed by the constructor and have no setters, so every use of the
        /// attribute must pass the displayed caption and the per-channel flag.
        /// </summary>
        protected string caption;
        /// <summary>
        /// Gets the caption which will be displayed
        /// </summary>
        public string Caption
        {
            get { return caption; }
        }

        protected bool perChannelAnalysis;
        /// <summary>
        /// Gets value indicating whether analysis is per channel or not
        /// </summary>
        public bool PerChannelAnalysis
        {
            get { return perChannelAnalysis; }
        }

        /// <summary>
        /// Initialize instance of <see cref="AnalysisAttribute"/> class
        /// </summary>
        /// <param name="caption">Caption which would be displayed for analysis</param>
        /// <param name="perChannelAnalysis">Indicates whether analysis is per channel or not</param>
        public AnalysisAttribute(string caption, bool perChannelAnalysis)
        {
            // The caption is stored as given, with no check for null or empty text.
            this.caption = caption;
            this.perChannelAnalysis = perChannelAnalysis;
        }
    }
}
