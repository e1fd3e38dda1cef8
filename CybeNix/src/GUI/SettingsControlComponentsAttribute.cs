/*
 * Attribute that holds an array of AnalysisPage values given at construction and readable through
 * AnalysesPages; nothing in the class replaces the array afterward.
 */
using System;

namespace CybeNix.GUI
{
    public class SettingsControlComponentsAttribute : Attribute
    {
        protected AnalysisPage[] statisticsTabPages;

        public AnalysisPage[] AnalysesPages
        {
            get { return statisticsTabPages; }
        }
        public SettingsControlComponentsAttribute(AnalysisPage[] statisticsTabPages)
        {
            this.statisticsTabPages = statisticsTabPages;
        }
    }
}
