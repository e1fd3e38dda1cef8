/*
 * Serializable parameter sets, one class per analysis kind, all deriving from a common base that
 * inherits cloning, equality and serialization support from ClonableEquatableSerializableClass.
 * The Rrd, Sst, Ras, Fra and Isi classes add a SettingsEqual that compares a chosen subset of
 * their fields and returns false for a null argument. The others hold only public fields.
 * RrdSettings also reads the AppPreferences singleton to build its default recording path, so
 * using that property loads application preferences on first access. After deserialization it
 * fills in a missing color gradient.
 */
using System;

using CybeNix.Common;

namespace CybeNix.Configurations
{
    [Serializable]
    public class AnalysisSettingsBase : ClonableEquatableSerializableClass<AnalysisSettingsBase>
    {
        /// <summary>
        /// Lets each derived settings class be created with new(), as UserSettings does for its
        /// fields.
        /// </summary>
        public AnalysisSettingsBase() { }
    }


    [Serializable]
    public class RrdSettings : AnalysisSettingsBase
    {
        #region Properties

        /// <summary>
        /// Joins the folder, a backslash, the base file name, the appending format string itself
        /// (not a formatted number) and the .brw extension. With the defaults set in AppPreferences
        /// (base "Phase_", format "00") and a folder of C:\Data, it yields C:\Data\Phase_00.brw. A
        /// null recordingFilePath concatenates as empty, leaving a path that starts with the
        /// backslash.
        /// </summary>
        public string DefaultRecordingFullFilePath
        {
            get
            {
                return this.recordingFilePath + "\\" +
                        AppPreferences.Instance.recRepSettings.recordingBaseFileName +
                        AppPreferences.Instance.recRepSettings.appendingStringFormat + ".brw";
            }
        }

        #endregion  

        #region Methods

      [System.Runtime.Serialization.OnDeserializing]
        private void init(System.Runtime.Serialization.StreamingContext context)
        {

          }

      /// <summary>
      /// Files lacking colorGradient get one after loading. Custom has no scale to derive
      /// from, so it takes the default gradient; any other scale derives it from colorScale.
      /// </summary>
      [System.Runtime.Serialization.OnDeserialized]
       private void addDefaults(System.Runtime.Serialization.StreamingContext context)
       {
           // Only a missing gradient is filled, so a gradient stored in the file is kept as
           // loaded.
           if (colorGradient == null)
           {
               if (colorScale == ColorScales.Custom)
                 colorGradient = ColorGradient.DefaultGradient;
               else
                 colorGradient = ColorGradient.FromColorScale(colorScale);
           }  
       }


        /// <summary>
        /// Compares only the displayed interval, displayed value, variance gain and bin, and
        /// showBin. Recording duration and path, voltage range and unit, and all color fields are
        /// ignored, so objects that differ only there compare equal. Floats are compared exactly
        /// with ==.
        /// </summary>
        public bool SettingsEqual(RrdSettings other)
        {
            return (other != null
                    && this.rawDisplayedInterval == other.rawDisplayedInterval
                    && this.deviceImageDisplayedValue == other.deviceImageDisplayedValue
                    && this.varianceGain == other.varianceGain
                    && this.varianceBin == other.varianceBin
                    && this.showBin == other.showBin);
        }

        #endregion

        #region Serializable fields

        public int recordingDuration;
        public string recordingFilePath;

        public float rawDisplayedInterval;

        public DeviceImageDisplayedValue deviceImageDisplayedValue;
        public float varianceGain; 
        public float varianceBin;
        public VoltageUnitMeasures displayedValueVoltageUnitMeasure;
        /// <summary>
        /// Bounds of the displayed voltage, in the unit chosen by displayedValueVoltageUnitMeasure;
        /// UserSettings.LoadDefault sets -600 and +600 microvolts.
        /// </summary>
        public double minimumDisplayedVoltage;
        public double maximumDisplayedVoltage;

        public ColorScales colorScale;
        /// <summary>
        /// May be null in stored data; addDefaults replaces a null value after deserialization.
        /// </summary>
        public ColorGradient colorGradient;
        public bool isColorExp;
        public double colorExpFactor;

        public bool showBin;

        #endregion
    }
        
    [Serializable]
    public class SstSettings : AnalysisSettingsBase
    {
        #region Properties

        /// <summary>
        /// Compares the statistic type, then only the threshold pair that type uses: firing-rate
        /// thresholds for Mfr, ISI thresholds for any other type. For example, two Mfr settings
        /// with equal rate thresholds but different ISI thresholds compare equal.
        /// </summary>
        public bool SettingsEqual(SstSettings other)
        {
            return (other != null
                    && this.spikeStatType == other.spikeStatType
                    && ((this.spikeStatType == SpikeStatType.Mfr ) 
                        ? (this.lowThrFr == other.lowThrFr && this.highThrFr == other.highThrFr)
                        : (this.lowThrIsi == other.lowThrIsi && this.highThrIsi == other.highThrIsi)));
        }

        #endregion

        #region Serializable fields

        public SpikeStatType spikeStatType;
             
        public float lowThrFr;  // Hz
        public float highThrFr; // Hz

        public float lowThrIsi; // msec;
        public float highThrIsi;// msec;
        
        #endregion
    }

    [Serializable]
    public class RasSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public RasterOrder rasterOrder;
        public bool summedActivity;
        public bool allowOverlap;

        #endregion

        #region Methods

        /// <summary>
        /// Compares all three raster fields.
        /// </summary>
        public bool SettingsEqual(RasSettings other)
        {
            return ( other != null
                     && this.rasterOrder == other.rasterOrder
                     && this.summedActivity == other.summedActivity
                     && this.allowOverlap == other.allowOverlap);
        }

        #endregion
    }

    [Serializable]
    public class FraSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public short binSize;
        public TimeUnitMeasures binSizeUnitMeasure;

        #endregion

        #region Methods

        /// <summary>
        /// Bin size and unit are compared as raw values without unit conversion, so equal durations
        /// expressed in different units compare unequal.
        /// </summary>
        public bool SettingsEqual(FraSettings other)
        {
            return (other != null && this.binSize == other.binSize && this.binSizeUnitMeasure == other.binSizeUnitMeasure);
        }

        #endregion
    }

    [Serializable]
    public class IsiSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public IsiPlotType plotType;
        public float binSize;
        public short maxIsiValue;
        public float maxYAxisValue;

        #endregion

        #region Methods

        /// <summary>
        /// Compares every field of the class; float values must match exactly.
        /// </summary>
        public bool SettingsEqual(IsiSettings other)
        {
            return (other != null
                    && this.maxYAxisValue == other.maxYAxisValue
                    && this.plotType == other.plotType
                    && this.binSize == other.binSize
                    && this.maxIsiValue == other.maxIsiValue);
        }

        #endregion
    }

    /// <summary>
    /// PsaSettings and every class below it carry fields only, with no SettingsEqual.
    /// </summary>
    [Serializable]
    public class PsaSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public float binSize;
        public float blankingWindow;
        public short timeFrame;
        public float maxYAxisValue;
        public PsaTypes plotType;
        public bool detectTetanus;
        public byte tetanusFrequency; 
       
        #endregion
    }

    [Serializable]
    public class BstSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public float nonActiveFRThr; //Hz
        public float visualFRThr;

        #endregion
    }

    [Serializable]
    public class IbiSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public float binSize;
        public short maxIbi;
        public float maxYAxisValue;
        public IeiTypes ibiType;
        public bool networkIbi;
        public bool showValues;

        #endregion
    }

    [Serializable]
    public class NbstSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public NbstDataShowed dataShowed;
        public float visualFRThr;
        public bool globalActivity;
        public bool onlyPreemChs;
        public bool catOnRawValues;
        public float lowerLimit;
        public float higherLimit;
        public float gain;
        public float lowThr;
        public float timeStep;
        public float integrationBinSize;
        public float timeLimit; // in seconds
        public bool alignOnFrMaxPeak;
        public bool truncateAtIcap;
        public short numEngagedChsForIcap;
        #endregion
    }

    [Serializable]
    public class InbiSettings : AnalysisSettingsBase
    {
        #region Serializable fields

        public float binSize;
        public short maxInbi;
        public float maxYAxisValue;
        public IeiTypes inbiType;
        public bool showValues;

        #endregion
    }
}
