/*
 * Per-user analysis, batch, export and recording settings, held as a lazily created singleton that
 * groups one settings object per analysis kind. The first read of Instance constructs an object
 * and tries to load BWApp.UserSettingsFilePath. That file is a four-byte version number followed
 * by the base class's serialized payload. On success the loaded object replaces the singleton; on
 * any failure LoadDefault fills the constructed object instead. Save writes the same layout back
 * and ignores any error. Unlike AppPreferences, loading swaps the whole object rather than copying
 * fields into it.
 */
using System;
using System.IO;
using System.Windows.Forms;

using CybeNix.Common;
using CybeNix.DataProcessing;

namespace CybeNix.Configurations
{
    [Serializable]
    public class UserSettings : SerializableClass<UserSettings>
    {
        #region Singleton object

        [NonSerialized]
        private static UserSettings _instance;
        /// <summary>
        /// After the first read, later reads return whichever object LoadConfig left in _instance:
        /// the loaded one, or the freshly built one filled with defaults.
        /// </summary>
        public static UserSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserSettings();
                    _instance.LoadConfig();
                }
                
                return _instance;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Written as the file header and compared on load; any other number in a file makes
        /// loading fall back to defaults.
        /// </summary>
        private int version = 104;
        
        /// <summary>
        /// Each group starts as a new object here. A successful load replaces the whole
        /// UserSettings, so these initial objects are discarded with it.
        /// </summary>
        public GenAnalysisSettings genAnalysisSettings = new GenAnalysisSettings();

        // acquisition and display (rrd)
        public RrdSettings rrdSettings = new RrdSettings();

        // spike statistics analysis (sst)
        public SstSettings sstSettings = new SstSettings();

        // raster analysis (ras)
        public RasSettings rasSettings = new RasSettings();

        // firing rate analysis (fra)
        public FraSettings fraSettings = new FraSettings();

        // interspike interval analysis (isi)
        public IsiSettings isiSettings = new IsiSettings();

        // peri stimulus time analysis (psa)
        public PsaSettings psaSettings = new PsaSettings();

        // burst analysis (bst)
        public BstSettings bstSettings = new BstSettings();

        // interburst interval analysis (ibi)
        public IbiSettings ibiSettings = new IbiSettings();


        /// <summary>
        /// Struct fields start zeroed, so list fields such as fileNamingStrings are null until
        /// LoadDefault or a loaded file supplies them.
        /// </summary>
        public BatchSettings batchSettings = new BatchSettings();

        public ExportResultsSettings exportResultsSettings = new ExportResultsSettings();

        public ExportRawDataSettings exportRawDataSettings = new ExportRawDataSettings();

        public RecordingSettings recordingSettings = new RecordingSettings();

        #endregion

        #region Serialization/Deserialization

        private UserSettings() { }

        /// <summary>
        /// The first four bytes must equal version, or the file is closed and an exception is
        /// thrown; the rest of the stream goes to the base class reader.
        /// </summary>
        protected override UserSettings DeSerializeFrom(string filename)
        {
            FileStream sr = File.Open(filename, FileMode.Open);
            byte[] b = new byte[4];
            sr.Read(b, 0, 4);
            if (BitConverter.ToInt32(b, 0) != version)
            {
                sr.Close();
                throw new Exception("Actual UserSettings version does not agree with the UserSetting to be deserialized at the specified location.");
            }

            UserSettings loadedUserSetting = base.DeSerializeFrom(sr);
            sr.Close();

            return loadedUserSetting;
        }
        
        protected override void SerializeTo(string filename)
        {
            // Serializes to memory first, so a failure there happens before FileMode.Create
            // truncates the existing file; then writes the header and the payload.
            MemoryStream ms = new MemoryStream();
            base.SerializeTo(ms);

            FileStream f = File.Open(filename, FileMode.Create);
            f.Write(BitConverter.GetBytes(version), 0, 4);
            f.Write(ms.ToArray(), 0, (int)ms.Length);
            ms.Close();
            f.Close();
        }

        /// <summary>
        /// Any exception, including a missing file or a version mismatch, leads to defaults.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                LoadUserSettings();
            }
            catch (Exception) // opt for some default values, when file is not present
            {
                LoadDefault();
            }
        }

        /// <summary>
        /// Public, so callers can reset the current object to defaults at any time. It assigns into
        /// the existing objects and struct fields in place. Fields it does not set, such as
        /// isiSettings.plotType, keep their current values.
        /// </summary>
        public void LoadDefault()
        {           
            genAnalysisSettings.plotType = PlotType.Cumulative;

            rrdSettings.recordingDuration = 600;

            // The default recording folder is the user's Documents folder;
            // RrdSettings.DefaultRecordingFullFilePath appends the file name to it.
            rrdSettings.recordingFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); 
            rrdSettings.deviceImageDisplayedValue = DeviceImageDisplayedValue.Variation;
            rrdSettings.rawDisplayedInterval = 500;
            rrdSettings.varianceGain = 3.0f;
            rrdSettings.varianceBin = 3.0f;
            rrdSettings.displayedValueVoltageUnitMeasure = VoltageUnitMeasures.MicroVolt;
            // Display range of ±600 in the microvolt unit set just above.
            rrdSettings.maximumDisplayedVoltage = +600;
            rrdSettings.minimumDisplayedVoltage = -600;
            rrdSettings.colorScale = ColorScales.GrayYellowRed;
            rrdSettings.isColorExp = false;
            rrdSettings.colorExpFactor = 25;
            rrdSettings.showBin = false;

            // spike statistics analysis (sst)
            sstSettings.spikeStatType = SpikeStatType.Mfr;
            // Both pairs are set, rate thresholds of 1 to 30 Hz and ISI thresholds of 1000 to
            // 30000 ms, though SettingsEqual compares only the rate pair while the type is Mfr.
            sstSettings.lowThrFr = 1.0f;
            sstSettings.highThrFr = 30.0f;
            sstSettings.lowThrIsi = 1000.0f;
            sstSettings.highThrIsi = 30000.0f;

            // raster analysis (ras)
            rasSettings.rasterOrder = RasterOrder.Rows;
            rasSettings.summedActivity = false;
            rasSettings.allowOverlap = false;

            // firing rate analysis (fra)
            fraSettings.binSize = 10;
            // Firing-rate bins of 10 milliseconds.
            fraSettings.binSizeUnitMeasure = TimeUnitMeasures.Milliseconds;

            // interspike interval analysis (isi)
            isiSettings.binSize = 2.0f;
            isiSettings.maxIsiValue = 50;
            isiSettings.maxYAxisValue = 1.0f;

            // peri stimulus time analysis (psa)
            psaSettings.binSize = 2.0f;
            psaSettings.blankingWindow = 4.0f;
            psaSettings.timeFrame = 500;
            psaSettings.maxYAxisValue = 1.0f;
            psaSettings.plotType = PsaTypes.TimeHistogram;
            // Tetanus detection is off by default, with 20 stored for its frequency.
            psaSettings.detectTetanus = false;
            psaSettings.tetanusFrequency = 20;

            // burst analysis (bst)
            bstSettings.nonActiveFRThr = 0.4f; //Hz
            bstSettings.visualFRThr = 100.0f;

            // interburst interval analysis (ibi)
            ibiSettings.binSize = 1;
            ibiSettings.maxIbi = 20;
            ibiSettings.maxYAxisValue = 1.0f;
            ibiSettings.ibiType = IeiTypes.EndToStart;
            ibiSettings.networkIbi = false;
            ibiSettings.showValues = false;


            batchSettings.searchInFolder = true;
            batchSettings.sourceFolderPath = "";
            batchSettings.includeSubFolders = false;
            batchSettings.destSameAsSource = true;
            batchSettings.destfolderPath = "";
            batchSettings.fileNaming = false;
            // One naming template, selected by index 0.
            batchSettings.fileNamingStrings = new System.Collections.Generic.List<string>(new string[] { "<sourcename>_<stdevfactor>" });
            batchSettings.fileNamingStringSelectedIndex = 0;
            batchSettings.nameFilesSerially = true;
            batchSettings.processingParameters = new CybeNix.DataProcessing.ProcessingParameters();
            batchSettings.skipErrorMessages = true;

            exportResultsSettings.exportResultsFormat = ExportResultsFormat.Mat;

            exportResultsSettings.expMatSpkTsOptions.exportMatSpikesMethod = ExportMatSpikesMethod.sparseArrays;

            exportResultsSettings.expMatSpkWfOptions.exportMatSpikesMethod = ExportMatSpikesMethod.fullMatrix;
            exportResultsSettings.expMatSpkWfOptions.PreTsWidth = 1;
            exportResultsSettings.expMatSpkWfOptions.PostTsWidth = 1;

            exportResultsSettings.groupChsData = true;

            exportResultsSettings.destfolderPath = "";
            exportResultsSettings.organizeInFolders = false;
            exportResultsSettings.fileNaming1Strings = new System.Collections.Generic.List<string>(new string[] {"<filename>"});
            exportResultsSettings.fileNaming1StringSelectedIndex = 0;
            exportResultsSettings.fileNaming2Strings = new System.Collections.Generic.List<string>();
            exportResultsSettings.fileNaming2StringSelectedIndex = 0;

            exportRawDataSettings.exportRawDataFormat = ExportRawDataFormat.Mat;

            // AdcCounts replaces the Binary default from the ExportMatRawDataOptions initializer.
            exportRawDataSettings.expMatRawDataOptions.rawDataCodingType = RawDataCodingType.AdcCounts;
            exportRawDataSettings.expMatRawDataOptions.exportMatRawMethod = ExportMatRawMethod.perChannelArrays;
            exportRawDataSettings.expMatRawDataOptions.groupChannels = true;

            // Factor08 replaces the M_540p initializer default.
            exportRawDataSettings.expVideoOptions.expVideoSize = ExportCamShotSize.Factor08;
            exportRawDataSettings.expVideoOptions.frameRate = 25;
            exportRawDataSettings.expVideoOptions.videoSpeed = 0;

            exportRawDataSettings.destfolderPath = "";
            exportRawDataSettings.fileNamingStrings = new System.Collections.Generic.List<string>(new string[] { "<sourcename>" });
            exportRawDataSettings.fileNamingStringSelectedIndex = 0;

            // Pipe-separated field names for experiment notes.
            recordingSettings.expGeneralNotesFields = "Name|Phase|Comments";

        }

        /// <summary>
        /// On success, assigns the loaded object to _instance, so the object on which LoadConfig
        /// was called is abandoned and Instance returns the loaded one. A missing file throws for
        /// LoadConfig to catch.
        /// </summary>
        private void LoadUserSettings()
        {
            string filename = BWApp.UserSettingsFilePath;

            if (File.Exists(filename))
            {
                UserSettings loadedUserSetting = DeSerializeFrom(filename);
                _instance = loadedUserSetting;                
            }
            else
                throw new Exception("Config file doesn't exist.");
        }


        /// <summary>
        /// Errors while writing are swallowed without notice, and unlike AppPreferences.Save no
        /// permission change is made.
        /// </summary>
        public void Save()
        {
            string filename = BWApp.UserSettingsFilePath;
            try
            {
                SerializeTo(filename);
            }
            catch (Exception)
            {              
            }
        }

        #endregion

        
    }
}
