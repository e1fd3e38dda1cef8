/*
 * Option containers for exporting analysis results and raw data. Each export struct holds a format
 * choice, references to per-format option objects, a destination folder and a list of naming
 * templates with a selected index. The option objects are classes whose field initializers supply
 * defaults. Because the structs hold references, copying a struct leaves both copies sharing the
 * same option objects.
 */
using System;
using System.Collections.Generic;

using CybeNix.DataOrganization;
using CybeNix.DataProcessing;
using CybeNix.Common;

namespace CybeNix.Configurations
{  
    [Serializable]
    public class ExportMatSpikeTimestampOptions : Object
    {
        #region Serializable fields

        /// <summary>
        /// Sparse arrays by default for spike timestamps; the waveform options below default to a
        /// full matrix.
        /// </summary>
        public ExportMatSpikesMethod exportMatSpikesMethod = ExportMatSpikesMethod.sparseArrays;

        #endregion
    }

    [Serializable]
    public class ExportMatSpikesWaveformsOptions : Object
    {
        #region Serializable fields

        public ExportMatSpikesMethod exportMatSpikesMethod = ExportMatSpikesMethod.fullMatrix;
        public float PreTsWidth = 1f;
        public float PostTsWidth = 1f;

        #endregion
    }

    [Serializable]
    public struct ExportResultsSettings
    { 
        #region Serializable fields

            public ExportResultsFormat exportResultsFormat;        

            // mat exportation only
            public ExportMatSpikeTimestampOptions expMatSpkTsOptions;
            public ExportMatSpikesWaveformsOptions expMatSpkWfOptions;

            public bool groupChsData;

            public string destfolderPath;
            public bool organizeInFolders;
            public List<string> fileNaming1Strings;
            /// <summary>
            /// Index into fileNaming1Strings; fileNaming2StringSelectedIndex plays the same role
            /// for fileNaming2Strings.
            /// </summary>
            public int fileNaming1StringSelectedIndex;
            public List<string> fileNaming2Strings;
            public int fileNaming2StringSelectedIndex;

        #endregion
    }

    [Serializable]
    public class ExportMatRawDataOptions : Object
    {
        #region Serializable fields

            /// <summary>
            /// UserSettings.LoadDefault overrides this initializer with AdcCounts for the coding
            /// type.
            /// </summary>
            public RawDataCodingType rawDataCodingType = RawDataCodingType.Binary;
            public ExportMatRawMethod exportMatRawMethod = ExportMatRawMethod.perChannelArrays;
            public bool groupChannels = true;    

        #endregion
    }

    [Serializable]
    public class ExportVideoOptions : Object
    {
        #region Serializable fields

            /// <summary>
            /// LoadDefault sets Factor08 here, replacing this initializer's M_540p when it runs.
            /// </summary>
            public ExportCamShotSize expVideoSize = ExportCamShotSize.M_540p;
            
            public byte frameRate = 25; 
            public byte videoSpeed = 0;     
        
        #endregion  
    }

    [Serializable]
    public struct ExportRawDataSettings
    {
        #region Serializable fields

            public ExportRawDataFormat exportRawDataFormat;        

            // mat exportation only
            public ExportMatRawDataOptions expMatRawDataOptions;
            
            // video exportation only
            public ExportVideoOptions   expVideoOptions;

            // folder params
            public string destfolderPath;
            public List<string> fileNamingStrings;
            /// <summary>
            /// Selects one entry of fileNamingStrings; LoadDefault sets 0.
            /// </summary>
            public int    fileNamingStringSelectedIndex;
        
        #endregion
    }
}
