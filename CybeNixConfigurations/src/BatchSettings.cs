/*
 * Batch-processing options: where to find source files, where to write results, which naming
 * template from fileNamingStrings to use by index, and the processing parameters to apply.
 */
using System;
using System.Collections.Generic;

using CybeNix.DataProcessing;

namespace CybeNix.Configurations
{
    [Serializable]
    public struct BatchSettings
    { 
        public bool searchInFolder;
        public string sourceFolderPath;
        public bool includeSubFolders;

        public bool destSameAsSource;
        public string destfolderPath;

        public bool fileNaming;
        public List<string> fileNamingStrings;
        public int fileNamingStringSelectedIndex;
    
        public bool nameFilesSerially;
        public ProcessingParameters processingParameters;
        public bool skipErrorMessages;
    }
}
