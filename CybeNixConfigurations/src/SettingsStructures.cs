/*
 * Holds the plain data types for user settings: enums whose labelled members carry a readable text
 * through the Info attribute, and value-type structs that group the options for raw data export,
 * results export, graphs, device images and recording. The structs have no behaviour and are only
 * filled and read as whole values. In structs marked DataContract, only the fields tagged
 * DataMember take part in data contract serialization. The other structs rely on [Serializable]
 * alone, so all of their fields, public or not, belong to their serialized form.
 */
using CybeNix.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace CybeNix.Configurations
{
    #region General Types

        /// <summary>
        /// Each enum ends with an unlabelled member that has no Info text. Members take implicit
        /// values from zero in declaration order, so here none is 2. Inserting a member before it
        /// renumbers it, which matters wherever the numeric value is stored.
        /// </summary>
        public enum IeiTypes
        {
            [Info("End-To-Start")]   EndToStart,
            [Info("Start-To-Start")] StartToStart,
            none
        }

        public enum RasterOrder
        {
            [Info("Rows")]     Rows,
            [Info("Columns")]  Columns,
            none     
        }

        public enum NbstDataShowed
        {
            [Info("Engaged Chs Map")] EngagedChsMap,
            [Info("Center of Activity Trajectory")] Cat,
            none
        }

        public enum PlotType
        {
            [Info("Cumulative Data")]   Cumulative,
            [Info("Per-Channel Data")] PerChannel,
            [Info("Per-Cluster Data")] PerCluster,
            none
        }

        /// <summary>
        /// The two export-method enums both have a member named fullMatrix with the same label, but
        /// these are separate types, so their values are not interchangeable without a cast.
        /// </summary>
        public enum ExportMatRawMethod
        {
            [Info("Per-channel arrays")]    perChannelArrays,
            [Info("Full 3-dim matrix")]     fullMatrix,
            None
        }

        public enum ExportMatSpikesMethod
        {
            [Info("Per-channel sparse arrays")]   sparseArrays,
            [Info("Full 3-dim matrix")]     fullMatrix,
            None
        }

        public enum PsaTypes
        {
            [Info("Time Histrogram")]   TimeHistogram,
            [Info("Raster Plot")]       RasterPlot,
            [Info("Latency Plot")]      Latency,
            none
        }

        public enum SpikeStatType
        {
            [Info("Mean Firing Rate")]  Mfr,
            [Info("Inter-Spike Interval")]  Isi,
            none
        }

        public enum IsiPlotType
        {
            [Info("Linear")]  Linear,
            [Info("Semi-Logarithmic")]  SemiLog,
            none
        }

    #endregion General Types

    /// <summary>
    /// Copying this struct copies its fields by value, but fileNamingStrings is a reference, so
    /// every copy shares the same list instance.
    /// </summary>
    [Serializable]
    public struct ExportRawDataSettings
    {
        [Serializable]
        public struct ExpMatRawDataOptions
        {
            public RawDataCodingType rawDataCodingType;
            public ExportMatRawMethod exportMatRawMethod;
            public bool groupChannels;
        }

        [Serializable]
        public struct ExpVideoOptions
        {
            public ExportCamShotSize expVideoSize;
            public int frameRate;
            public int videoSpeed;
        }

        public ExportRawDataFormat exportRawDataFormat;
        public ExpMatRawDataOptions expMatRawDataOptions;
        public ExpVideoOptions  expVideoOptions;
        public string   destfolderPath;
        /// <summary>
        /// In a default instance this list is null and the selected index is 0, and nothing here
        /// links the index to the list's length.
        /// </summary>
        public List<string> fileNamingStrings;
        public int fileNamingStringSelectedIndex;
    }

    /// <summary>
    /// Like the raw data settings, copies of this struct share both naming lists, since only the
    /// references are copied.
    /// </summary>
    [Serializable]
    public struct ExportResultsSettings
    {
        [Serializable]
        public struct ExpMatSpkTsOptions
        {
            public ExportMatSpikesMethod    exportMatSpikesMethod;
        }

        [Serializable]
        public struct ExpMatSpkWfOptions
        {
            public ExportMatSpikesMethod exportMatSpikesMethod;
            /// <summary>
            /// The widths are plain floats, and no range or sign is enforced here.
            /// </summary>
            public float PreTsWidth;
            public float PostTsWidth;
        }

        public ExportResultsFormat      exportResultsFormat;
        public ExpMatSpkTsOptions   expMatSpkTsOptions;
        public ExpMatSpkWfOptions   expMatSpkWfOptions;
        public bool         groupChsData;
        public string       destfolderPath;
        public bool         organizeInFolders;
        public List<string> fileNaming1Strings;
        public int          fileNaming1StringSelectedIndex;
        public List<string> fileNaming2Strings;
        public int          fileNaming2StringSelectedIndex;
    }

    /// <summary>
    /// Only timeIntervalTag is a DataMember, so it is the single field written by a data contract
    /// serializer.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct ExportSettings
    {
        [DataMember]
        public string timeIntervalTag;
    }

    /// <summary>
    /// Every field, including the two nested structs, is a DataMember, so the whole graph
    /// configuration travels as one contract.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct GraphsSettings
    {
        [DataMember]
        public short maxNoOfRawTraces;
        [DataMember]
        public short maxNoOfPlots;
        [DataMember]
        public Color rawTracesColor;
        [DataMember]
        public float rawTracesWidth;
        [DataMember]
        public Color plotsLineColor;
        [DataMember]
        public Color plotsFillColor;
        [DataMember]
        public float plotsLineWidth;

        [DataMember]
        public Color artifactEventsColor;
        /// <summary>
        /// Stored as a short, so nothing in this struct keeps the value inside any particular
        /// range.
        /// </summary>
        [DataMember]  
        public short artifactRegionAlpha;
        [DataMember]
        public float artifactEventsLineWidth;
        [DataMember]
        public float artifactEventsLowerLimit;
        [DataMember]
        public float artifactEventsUpperLimit;

        [DataMember]
        public Color spikeEventsColor;
        [DataMember]
        public float spikeEventsLineWidth;
        [DataMember]
        public float spikeEventsLowerLimit;
        [DataMember]
        public float spikeEventsUpperLimit;
        [DataMember]
        public Color burstEventsColor;
        [DataMember]
        public float burstEventsLineWidth;
        [DataMember]
        public float burstEventsLocation;
        [DataMember]
        public Color netBurstEventsColor;
        [DataMember]
        public float netBurstEventsLineWidth;
        [DataMember]
        public float netBurstEventsLowerLimit;
        [DataMember]
        public float netBurstEventsUpperLimit;
        [DataMember]
        public Color waveletEventsColor;
        [DataMember]
        public float waveletEventsLineWidth;
        [DataMember]
        public float waveletEventsLowerLimit;
        [DataMember]
        public float waveletEventsUpperLimit;

        /// <summary>
        /// Because this nested struct is itself marked DataContract, only its DataMember fields are
        /// carried through the parent's rasterPlots member.
        /// </summary>
        [Serializable]
        [DataContract]
        public struct RasterPlots
        {
            [DataMember]
            public short barHeightFactor;
            [DataMember]
            public short barWidthFactor;
        }

        /// <summary>
        /// Only semiLogNoOfBins is carried through the parent's isiPlots member, and it is a short
        /// with no bounds set here.
        /// </summary>
        [Serializable]
        [DataContract]
        public struct IsiPlots
        {
            [DataMember]
            public short semiLogNoOfBins;
        }

        [DataMember]
        public RasterPlots rasterPlots;
        [DataMember]
        public IsiPlots isiPlots;
    }

    /// <summary>
    /// Fill colours are defined for five channel states, while edge colours exist for only three of
    /// them: existent, recStim and selected.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct DeviceImageSettings
    {
        [DataMember]
        public Color existentFillColor;

        [DataMember]
        public Color recordedFillColor;

        [DataMember]
        public Color selectedFillColor;

        [DataMember]
        public Color stimulatedFillColor;

        [DataMember]
        public Color recStimFillColor;

        [DataMember]
        public Color existentEdgeColor;

        [DataMember]
        public Color recStimEdgeColor;

        [DataMember]
        public Color selectedEdgeColor;
    }

    /// <summary>
    /// This struct is marked only [Serializable], without DataContract, so it follows field-based
    /// serialization and holds a single string.
    /// </summary>
    [Serializable]
    public struct RecordingSettings
    {
        public string expGeneralNotesFields;
    }
}
