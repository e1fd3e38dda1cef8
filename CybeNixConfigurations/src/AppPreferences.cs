/*
 * Holds application-wide preferences (update checks, recording file naming, graph and device-image
 * colors, user prompts, export options) as a lazily created singleton. The first read of Instance
 * constructs the object and loads it from BWApp.AppPreferencesFilePath. That file holds a
 * four-byte version number followed by a data-contract payload, and the loaded values are copied
 * into the singleton by reflection. Any exception while loading, such as a missing file or a
 * version mismatch, falls back to hard-coded defaults written into the struct fields. Save writes
 * the same layout back and widens file permissions for all users, swallowing errors.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

using CybeNix;
using CybeNix.Common;

namespace CybeNix.Configurations
{
    [Serializable]
    [DataContract]
    public class AppPreferences : SerializableClass<AppPreferences>
    {

        #region Singleton object

        [NonSerialized]
        private static AppPreferences _instance;
        /// <summary>
        /// Returns the same object on every later read. Because LoadConfig catches every exception,
        /// the first read does not fail on a bad file; it yields defaults instead.
        /// </summary>
        public static AppPreferences Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppPreferences();
                    _instance.LoadConfig();
                }
               
                return _instance;
            }
        }

        #endregion
         
        #region Serializable fields

            
        /// <summary>
        /// Written as the file's first four bytes and compared on load; a file whose header holds
        /// any other number is rejected and defaults are used. It carries no DataMember, so it is
        /// not part of the payload.
        /// </summary>
        [NonSerialized]
        private int    version = 104;

        
        /// <summary>
        /// The six groups are value-type structs, so a new instance has them zeroed until a load or
        /// LoadConfig's defaults fill them. LoadAppPreferences copies them by their position in
        /// GetFields.
        /// </summary>
        [DataMember] public Updates            updates;
        [DataMember] public RecRepSettings     recRepSettings;
        [DataMember] public GraphsSettings     graphsSettings;
        [DataMember] public DeviceImageSettings deviceImageSettings;
        [DataMember] public UserPrompts        warningPrompts;
        [DataMember] public ExportSettings     exportSettings;

        #endregion

        #region Serialization/Deserialization

        /// <summary>
        /// Private so the application obtains the shared object through Instance.
        /// </summary>
        private AppPreferences() { }

        //Load from file
        protected override AppPreferences DeSerializeFrom(string filename)
        {
            // Reads the four-byte header with BitConverter, the same byte order SerializeTo wrote
            // with GetBytes, then hands the stream, now positioned just after the header, to the
            // data-contract reader.
            FileStream sr = File.Open(filename, FileMode.Open);
            byte[] b = new byte[4];
            sr.Read(b, 0, 4);
            // A mismatch closes the file and throws; LoadConfig turns this into defaults.
            if (BitConverter.ToInt32(b, 0) != version)
            {
                sr.Close();
                throw new Exception("Actual AppPreferences version does not agree with the AppPreferences to be deserialized at the specified location.");
            }

            AppPreferences loadedAppPreferences = DCDeSerializeFrom(sr);
            sr.Close();
            
            return loadedAppPreferences;
        }

        //Save to file
        protected override void SerializeTo(string filename)
        {
            // The payload is built in memory before the file is opened, so an exception during
            // serialization happens before FileMode.Create truncates the existing file.
            MemoryStream ms = new MemoryStream();
            DCSerializeTo(ms);

            FileStream f = File.Open(filename, FileMode.Create);
            // Header first, then payload: the layout DeSerializeFrom expects.
            f.Write(BitConverter.GetBytes(version), 0, 4);
            f.Write(ms.ToArray(), 0, (int)ms.Length);
            ms.Close();
            f.Close();          
        }

        /// <summary>
        /// Defaults are assigned member by member into the struct fields of this object. Members
        /// not listed, such as cybeNixUpdates or most of exportSettings, stay at their zero values.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                LoadAppPreferences();
            }
            catch (Exception) // opt for some default values, when file is not present
            {             
                updates.bioCAMUpdates.automaticCheck = true;
                updates.bioCAMUpdates.lastCheck = DateTime.MinValue;
                // Seven days.
                updates.bioCAMUpdates.checkFrequency = new TimeSpan(7,0,0,0);
                updates.bioCAMUpdates.updateCheckInfo = null;

                recRepSettings.biochipIsLegacyAluminum = false;
                recRepSettings.biocamHasLegacyFirmware = false;
                recRepSettings.recordingBaseFileName = "Phase_";
                // With "00", DefaultRecordingFileName gives Phase_00.brw and
                // MaxAppendingSerialNumber gives 99.
                recRepSettings.appendingStringFormat = "00";
                recRepSettings.closedLoopNBuffers = 50;

                graphsSettings.maxNoOfRawTraces = 64;
                graphsSettings.maxNoOfPlots = 64;

                graphsSettings.rawTracesColor  = System.Drawing.Color.Blue;
                graphsSettings.rawTracesWidth  = 1.0f;
                graphsSettings.plotsLineColor  = System.Drawing.Color.Black;
                graphsSettings.plotsFillColor  = System.Drawing.Color.LightGray;
                graphsSettings.plotsLineWidth  = 1.0f;
                graphsSettings.artifactEventsColor  = System.Drawing.Color.Red;
                graphsSettings.artifactRegionAlpha = 100;
                graphsSettings.artifactEventsLineWidth = 1.0f;
                graphsSettings.artifactEventsLowerLimit = 1.0f;
                graphsSettings.artifactEventsUpperLimit = 0.0f;
                graphsSettings.spikeEventsColor = System.Drawing.Color.LawnGreen;
                graphsSettings.spikeEventsLineWidth = 1.0f;
                graphsSettings.spikeEventsLowerLimit = 0.95f;
                graphsSettings.spikeEventsUpperLimit = 0.9f;
                graphsSettings.waveletEventsColor = System.Drawing.Color.Violet;
                graphsSettings.waveletEventsLineWidth = 1.0f;
                graphsSettings.waveletEventsLowerLimit = 0.95f;
                graphsSettings.waveletEventsUpperLimit = 0.9f;
                graphsSettings.burstEventsColor = System.Drawing.Color.ForestGreen;
                graphsSettings.burstEventsLineWidth = 1.0f;
                graphsSettings.burstEventsLocation = 0.97f;
                graphsSettings.netBurstEventsColor = System.Drawing.Color.Orange;
                graphsSettings.netBurstEventsLineWidth = 1.0f;
                graphsSettings.netBurstEventsLowerLimit = 1.02f;
                graphsSettings.netBurstEventsUpperLimit = -0.02f;

                graphsSettings.rasterPlots.barHeightFactor = 2;
                graphsSettings.rasterPlots.barWidthFactor = 0;
   
                graphsSettings.isiPlots.semiLogNoOfBins = 50;

                deviceImageSettings.existentFillColor  = System.Drawing.Color.LightGray;
                deviceImageSettings.existentEdgeColor  = System.Drawing.Color.DarkGray;
                deviceImageSettings.recordedFillColor  = System.Drawing.Color.DarkBlue;
                deviceImageSettings.selectedFillColor  = System.Drawing.Color.RoyalBlue;
                deviceImageSettings.stimulatedFillColor  = System.Drawing.Color.Orange;
                deviceImageSettings.recStimFillColor  = System.Drawing.Color.Yellow;
                deviceImageSettings.recStimEdgeColor  = System.Drawing.Color.Gray;
                deviceImageSettings.selectedEdgeColor = System.Drawing.Color.White;
                
                warningPrompts.askForDeletingChannelList = true;
                warningPrompts.informOnFewSuitableChannelsForSpikeDetection = true;
                warningPrompts.informOnRecordingComplete = true;
                warningPrompts.informOnStandardUpdates = true;
                warningPrompts.informOnRequiredUpdates = true;

                exportSettings.timeIntervalTag = "_TI-";
            }
        }

        /// <summary>
        /// Fills this object rather than replacing _instance, because Instance has already stored
        /// this object before calling LoadConfig. Both field arrays come from the same
        /// AppPreferences type, so index i names the same field in each. GetFields returns the
        /// public fields, here the six struct groups, and each group is copied whole.
        /// </summary>
        private void LoadAppPreferences()
        {
            string filename = BWApp.AppPreferencesFilePath;

            // A missing file throws so LoadConfig falls back to defaults.
            if (File.Exists(filename))
            {
                AppPreferences loadedAppPreferences = DeSerializeFrom(filename);
                FieldInfo[] loadedConfigFields = loadedAppPreferences.GetType().GetFields();
                FieldInfo[] thisConfigFields   = this.GetType().GetFields();

                for (int i = 0; i < loadedConfigFields.Length; i++)
                {
                    thisConfigFields[i].SetValue(this, loadedConfigFields[i].GetValue(loadedAppPreferences));
                }

            }
            else
                throw new Exception("Config file doesn't exist.");
        }

        /// <summary>
        /// Writes the current values. Exceptions from writing or from the permission change are
        /// caught, and only a debug build shows a message. If writing fails, the permission change
        /// is skipped.
        /// </summary>
        public void Save()
        {
            string filename = BWApp.AppPreferencesFilePath;
            try
            {
                SerializeTo(filename);

                // grant write and modification privileges to common users
                BWApp.GrantAllUsersFullControl(filename);
            }
            catch (Exception)
            {
                if (BWApp.IsDebugVersion)
                {
                    MessageBox.Show("IMPOSSIBLE TO WRITE APPLICATION SETTINGS TO" + BWApp.AppPreferencesFilePath);
                }
            }
        }

        #endregion
    }

    #region Structures defining each set of serialized settings

    [Serializable]
    [DataContract]
    public struct Updates
    {
        [DataMember]
        public BioCAMUpdates bioCAMUpdates;

        [DataMember]
        public CybeNixUpdates cybeNixUpdates;

        [Serializable]
        [DataContract]
        public struct BioCAMUpdates
        {
            [DataMember]
            public bool automaticCheck;
            [DataMember]
            public DateTime lastCheck;
            [DataMember]
            public TimeSpan checkFrequency;
            [DataMember]
            public FwFTPClient.UpdateCheckInfo updateCheckInfo;

            /// <summary>
            /// Runs before stored members are read, so a file without automaticCheck loads it as
            /// true, while a stored value overwrites it.
            /// </summary>
            [OnDeserializing]
            private void initOnDeserializing(StreamingContext s)
            {
                automaticCheck = true;
            }
        }

        [Serializable]
        [DataContract]
        public struct CybeNixUpdates
        {
            [DataMember]
            public bool isNewUpdateAvailable;
            [DataMember]
            public bool isNewUpdateRequired;
        }
    }

    [Serializable]
    [DataContract]
    public struct RecRepSettings
    {
        [DataMember] public bool biochipIsLegacyAluminum;
        [DataMember] public bool biocamHasLegacyFirmware;
        [DataMember] public string recordingBaseFileName;
        [DataMember] public string appendingStringFormat;
        [DataMember] public int    closedLoopNBuffers;

        public string DefaultRecordingFileName
        {
            // For example, Phase_ plus 00 gives Phase_00.brw; the format string is appended
            // literally.
            get { return recordingBaseFileName + appendingStringFormat + ".brw"; }
        }

        public int MaxAppendingSerialNumber
        {
            // Largest number that fits in as many digits as the format has characters: "00" gives
            // 10^2 - 1 = 99. An empty format gives 0; a null one throws.
            get { return (int)Math.Pow(10, appendingStringFormat.Length) - 1; }
        }

        [OnDeserializing]
        private void initOnDeserializing(StreamingContext s)
        {
            // Files lacking this member get 50, the same value LoadConfig uses; a stored value
            // replaces it.
            closedLoopNBuffers = 50;
        }
    }

    [Serializable]
    [DataContract]
    public struct UserPrompts
    {
        [DataMember]
        public bool askForDeletingChannelList;

        [DataMember]
        public bool informOnFewSuitableChannelsForSpikeDetection;

        [DataMember]
        public bool informOnRecordingComplete;

        [DataMember]
        public bool informOnStandardUpdates;

        [DataMember]
        public bool informOnRequiredUpdates;

        /// <summary>
        /// Turns every prompt back on, matching LoadConfig's defaults. As a struct method it
        /// changes the value it is called on, so calling it on
        /// AppPreferences.Instance.warningPrompts updates the singleton, while calling it on a copy
        /// does not.
        /// </summary>
        public void RestoreAll()
        {
            this.askForDeletingChannelList = true;
            this.informOnFewSuitableChannelsForSpikeDetection = true;
            this.informOnRecordingComplete = true;
            this.informOnStandardUpdates = true;
            this.informOnRequiredUpdates = true;
        }
    }

    #endregion

}
