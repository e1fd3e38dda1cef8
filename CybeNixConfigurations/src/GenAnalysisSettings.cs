/*
 * Holds the plot type for general analysis, which SettingsEqual compares; UserSettings.LoadDefault
 * starts it at Cumulative.
 */
using System;

using CybeNix.Common;

namespace CybeNix.Configurations
{
    [Serializable]
    public class GenAnalysisSettings : ClonableEquatableSerializableClass<GenAnalysisSettings>
    {
        #region Serializable fields

        public PlotType plotType;

        #endregion

        #region Methods

        public bool SettingsEqual(GenAnalysisSettings other)
        {
            return (this.plotType == other.plotType);
        }

        #endregion
    }
}
