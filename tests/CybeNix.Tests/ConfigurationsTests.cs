using System.Drawing;
using System.IO;
using System.Reflection;
using CybeNix.Common;
using CybeNix.Configurations;
using Xunit;

namespace CybeNix.Tests
{
    public class ConfigurationsTests
    {
        /// <summary>
        /// Depends on the private static field name "_instance"; renaming it makes SetValue fail
        /// here.
        /// </summary>
        static T Reload<T>()
        {
            // The settings classes load their file once, on the first Instance access.
            typeof(T).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return (T)typeof(T).GetProperty("Instance").GetValue(null);
        }

        [Fact]
        public void UserSettings_SavedToTheFileAreReadBackEqual()
        {
            UserSettings saved = Reload<UserSettings>();
            saved.rrdSettings.recordingDuration = 1234;
            saved.rrdSettings.colorGradient = ColorGradient.YellowRed;
            saved.exportRawDataSettings.destfolderPath = "exports";
            saved.recordingSettings.expGeneralNotesFields = "Name|Dose";
            try
            {
                saved.Save();
                UserSettings loaded = Reload<UserSettings>();
                // A different instance shows the values came from the file, not from the cached
                // object.
                Assert.NotSame(saved, loaded);
                Assert.Equal(1234, loaded.rrdSettings.recordingDuration);
                // Equals must cover every setting; the single field checked above would not catch
                // one dropped in saving.
                Assert.True(saved.Equals(loaded));
            }
            finally
            {
                // Deleting the file makes the next load start from the defaults.
                File.Delete(BWApp.UserSettingsFilePath);
                // The defaults again, so the main window's tests do not save these values.
                Reload<UserSettings>();
            }
        }

        [Fact]
        public void AppPreferences_SavedToTheFileAreReadBackEqual()
        {
            AppPreferences saved = Reload<AppPreferences>();
            saved.graphsSettings.rawTracesColor = Color.FromArgb(10, 20, 30);
            saved.graphsSettings.isiPlots.semiLogNoOfBins = 77;
            saved.exportSettings.timeIntervalTag = "_T-";
            try
            {
                saved.Save();
                AppPreferences loaded = Reload<AppPreferences>();
                Assert.NotSame(saved, loaded);
                Assert.Equal(77, loaded.graphsSettings.isiPlots.semiLogNoOfBins);
                Assert.True(saved.Equals(loaded));
            }
            finally
            {
                File.Delete(BWApp.AppPreferencesFilePath);
                Reload<AppPreferences>();
            }
        }
    }
}
