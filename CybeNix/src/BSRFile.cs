using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using CybeNix.Diagnostic;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;

/// <summary>
/// Contains the modelization of a persistent summary of a pre selected collection of phase recorded results
/// </summary>
/// <ResponsibilityKeywords>
/// ['Persistence','DataModelization']
/// </ResponsibilityKeywords>
class BsrFile
{
    #region Constants
    /// <summary>
    /// Length (in chars) of the file type marker written at the beginning of the file
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const byte FormatMarker = 128;

    /// <summary>
    /// A string denoting the type of file this is
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const string BsrHeaderSignature = "CYBENIX Session Results BSR-file";
    /// <summary>
    /// A string denoting the type of file this backward compatible is
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const string NsrHeaderSignature = "NBTMANAGER Session Results NSR-file";

    /// <summary>
    /// Length (in bytes) of the Phase Name Description 
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const short PhaseNameLength = 64;

    /// <summary>
    /// Maximum length for the path to the phase results file
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const short ResultsPathLength = 260;

    /// <summary>
    /// Minimum supported version of the file header format
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// <property>DefaultValue</property>
    /// </completionstatus>
    public const short MinimumFormatVersion = 100;

    /// <summary>
    /// The file extension for this type of file
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const string BsrExtension = ".bsr";
    /// <summary>
    /// A filter that allows the OpenFileDialog to display only files with the proper format
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public const string BsrFileFilter = "BSR files (*.bsr)|*.bsr";
    #endregion

    #region attributes
    /// <summary>
    /// Stream for reading and saving results
    /// </summary>
    private FileStream _fsSessionResults;
    /// <summary>
    /// Reader for decodification of the file contents
    /// </summary>
    private BinaryReader _brSessionResults;
    /// <summary>
    /// Stores and indicates whether the file reading has failed to happen
    /// </summary>
    private bool _isCorrectlyInitiated;

    /// <summary>
    /// In read mode Load creates the entries, and a phase missing from the file leaves a null
    /// entry.
    /// </summary>
    private PhaseInfo[] _phaseSourceFiles;      /**< Local array of the phase infos */

    private SessionHeader _sessionHeader;   /**< Object containing the different elements that represent the file's header format */
    #endregion

    #region accessors
    /// <summary>
    /// Number of phase files included
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public short PhaseCount
    {
        // This counts the array, not the header's PhaseCount. In read mode the array exists only
        // after Load.
        get { return (short)_phaseSourceFiles.Length; }
    }

    /// <summary>
    /// The phases that are selected to conform the combined results
    /// Beware. This property is only available per obtained file
    /// </summary>
    /// <completionstatus>
    /// <propertyGet>Complete</propertyGet>
    /// </completionstatus>
    public PhaseInfo[] Phases
    {
        get { return _phaseSourceFiles; }
    }
    #endregion

    #region ConstructorsAndDestructor
    /// <summary>
    /// Opens an existing session results file to be read
    /// </summary>
    /// <param name="file">The path of the underlying data file describing the ongoing session.</param>
    public BsrFile(string file)
    {
        _isCorrectlyInitiated = true;

        // Create a new stream for reading
        try
        {
            _fsSessionResults = new FileStream(file, 
                                               FileMode.Open,
                                               FileAccess.Read,
                                               FileShare.Read);
            // FileShare.Read lets other processes read the file but not write to it while it is
            // open.
            _brSessionResults = new BinaryReader(_fsSessionResults);
        }
        catch (Exception)
        {
            MessageBox.Show("Unable to open the file " + 
                            CybeNix.DataStorage.IOUtilities.GetFileNameFromPath(file, true) + 
                            " for reading.",
                            "Error",
                            MessageBoxButtons.OK);

            _isCorrectlyInitiated = false;
        }

        if (_isCorrectlyInitiated)
        {
            InitializeBSRFormat(_fsSessionResults);
        }

        /* Make sure the current phase index is initialized */
        _sessionHeader.CurrentPhaseIndex = 0;
    }

    /// <summary>
    /// Initiates a new session results file for writing
    /// </summary>
    /// <param name="path">The path for which the file will be saved</param>
    /// <param name="phasefiles">The list of phase summary data (phases) associated to this file</param>
    /// <exception cref="System.IO.PathTooLongException"></exception>
    public BsrFile(string path, PhaseInfo[] phasefiles)
    {
        /* Validate the lenght of the paths_part to the created files */
        foreach (PhaseInfo pf in phasefiles)
        {
            /* Check for the lenght of the path_part to the created file */
            if (pf.ResultsFilePath.Length > ResultsPathLength)
            {
                // The check runs before the file is created, so a rejected path leaves any
                // existing file at that location as it was.
                throw new PathTooLongException("File path overcomes the max allowed length of " + ResultsPathLength);
            }
        }

        /* Create the file and a stream to it */
        try
        {
            // FileMode.Create overwrites any existing file with the same name.
            _fsSessionResults = new FileStream(path, FileMode.Create);
        }
        catch (Exception)
        {
            MessageBox.Show("Unable to save results to the " + path + " path.",
                            "Error",
                            MessageBoxButtons.OK);
        }

        /* Store the phases files info locally */
        _phaseSourceFiles = phasefiles;

        /* Set up default needed parameters */
        _sessionHeader.FormatVersion = BsrFile.MinimumFormatVersion;
        // "R" is the RFC1123 date pattern.
        _sessionHeader.CreatedOn = Environment.OSVersion.Platform + ", " + "CREATED on: " + DateTime.Now.ToString("R");
        _sessionHeader.PhaseCount = (short)phasefiles.Length;

        _sessionHeader.PhaseOffsets = new Dictionary<short, long>();

        /* Initialize Elements declarations */
        this.SetUpPhaseElementsDeclarations();
    }
    #endregion

    #region privateMethods
    /// <summary>
    /// Class wide function that declares some internal variables and elements
    /// </summary>
    private void SetUpPhaseElementsDeclarations()
    {
        // Both kinds are written with weight 100. ReadPhaseDataSetDescriptor reads the fields only
        // when the weight is at least 100, so lowering the PhaseInfo weight would make saved
        // blocks unreadable.
        _sessionHeader.ElementWeights = new Dictionary<ElementKind, short>();

        _sessionHeader.ElementWeights[ElementKind.FileHeader] = 100;
        _sessionHeader.ElementWeights[ElementKind.PhaseInfo] = 100;
    }

    /// <summary>
    /// Writes the summary file header. Info about the whole averaged data.
    /// This function is successively called to fill in the information
    /// associated to the whole attached data files.
    /// </summary>
    public void Save()
    {
        if (_fsSessionResults == null)
        {
            return;
        }

        Cursor.Current = Cursors.WaitCursor;

        /* Create a writer to the main file */
        BinaryWriter _bsrWriter = new BinaryWriter(_fsSessionResults);

        // The finally block closes the file, so an instance can be saved only once. Exceptions are
        // logged and not rethrown, which leaves a partly written file.
        try
        {
            SaveHeaderInfo(_bsrWriter);

            // Each pass writes a FileHeader element with length 0 and then its PhaseInfo element,
            // then patches that FileHeader's length in place. The seek goes to the recorded offset
            // minus HeaderSize (32) plus LengthFieldOffset (4), which is the Int64 right after the
            // two Int16 fields. The patched value counts the PhaseInfo header plus its payload, so
            // a 500-byte payload gives 32 + 500 = 532. ProcessDataSetsElements compares against
            // exactly this value, so these steps must stay in this order.
            for (_sessionHeader.CurrentPhaseIndex = 0; _sessionHeader.CurrentPhaseIndex < _sessionHeader.PhaseCount; _sessionHeader.CurrentPhaseIndex++)
            {
                /* Dataset descriptor, source file info */
                this.SavePhaseInfo(_sessionHeader.CurrentPhaseIndex, _bsrWriter);

                /* Update the DataBlock length including the respective descriptor */
                /* Get the end of the datablock */
                long _currentPos = _fsSessionResults.Position;
                /* Return to the length field of the datablock header */
                _fsSessionResults.Seek(_sessionHeader.PhaseOffsets[_sessionHeader.CurrentPhaseIndex]
                                        - DataElement.HeaderSize
                                        + DataElement.LengthFieldOffset, SeekOrigin.Begin);
                /* Over write the lenght of the data block */
                _bsrWriter.Write((_currentPos - _sessionHeader.PhaseOffsets[_sessionHeader.CurrentPhaseIndex]));
                /* Return back the position in file to the data blocks end */
                _fsSessionResults.Position = _currentPos;
            }
        }
        catch (Exception ex)
        {
            AppMessagesManager.Instance.AddException(ex);
        }
        finally
        {
            /* Close the main file */
            _fsSessionResults.Close();

            /* Close the writer */
            _bsrWriter.Close();

            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// Saves the header information of the file
    /// </summary>
    /// <param name="memfile">Writer to the file where the header will be written on</param>
    private void SaveHeaderInfo(BinaryWriter memfile)
    {
        /* First chars of the file. Saved with 128 chars, fixed lenght */ 
        // get the initial dummy string
        string _initialInfoStr = BsrHeaderSignature;

        // get a memory stream ready to save the header info
        MemoryStream _memhdr = new MemoryStream();
        BinaryWriter _memwriter = new BinaryWriter(_memhdr);

        // The marker is a fixed 128-char field. The reader reads exactly 128 chars and then the
        // version, so this width must not change.
        char[] _nchr = new char[FormatMarker];

        // fill in the memory stream
        DataStorageSupport.WriteText(_initialInfoStr, _nchr);
        _memwriter.Write(_nchr);

        // The order marker, version, CreatedOn, PhaseCount must match the reads in
        // InitializeBSRFormat.
        _memwriter.Write(_sessionHeader.FormatVersion);
        DataStorageSupport.WriteText(_sessionHeader.CreatedOn, _memwriter);
        _memwriter.Write(_sessionHeader.PhaseCount);

        /* Over the byte array */
        _memhdr.Position = 0;

        // copy the contents to the main file
        _memhdr.CopyTo(memfile.BaseStream);

        // dispose the memory stream
        _memhdr.Close();

        _memwriter.Close();
    }

    /// <summary>
    /// Writes the data corresponding to a phase source (BNR/ZES) file descriptor
    /// </summary>
    /// <param name="phaseIndex">The index of the information to save from the array</param>
    /// <param name="bsrWriter">A writer to the main file</param>
    private void SavePhaseInfo(short phaseIndex, BinaryWriter bsrWriter)
    {
        // The length is written as 0 here and is overwritten by Save once the end of the block is
        // known. The FileHeader kind is -1, and that value is what stops the reader's inner loop
        // over PhaseInfo elements.
        DataElement _phaseInfoHeader = new DataElement(ElementKind.FileHeader, _sessionHeader.ElementWeights[ElementKind.FileHeader], 0);

        /* Save phase info header */
        bsrWriter.Write(_phaseInfoHeader.ToBytes());

        // Both Save's length patch and the reader's length check measure from this position, just
        // after the FileHeader element.
        _sessionHeader.PhaseOffsets[phaseIndex] = bsrWriter.BaseStream.Position;

        this.SavePhaseInfoBlock(phaseIndex, bsrWriter);
    }

    /// <summary>
    /// Saves the information block of a phase
    /// </summary>
    /// <param name="phaseIndex">The index of the information to save from the array</param>
    /// <param name="bsrWriter">The stream to locate the source data storage place</param>
    private void SavePhaseInfoBlock(short phaseIndex, BinaryWriter bsrWriter)
    {
        /* ------------ OPEN MEMOTY connect to the respective stream -------- */
        MemoryStream _memStream = new MemoryStream();
        // The block is built in memory first so its exact byte length is known before its element
        // header is written.
        BinaryWriter _memFile = new BinaryWriter(_memStream);

        // Phase datablock descriptors
        _memFile.Write(_phaseSourceFiles[phaseIndex].PhaseNumber);

        // get the string 
        char[] _nchr = new char[BsrFile.PhaseNameLength];
        DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].PhaseName, _nchr);
        _memFile.Write(_nchr);

        // WRITE RESULTS FILE PATH WITH FIXED LENGTH
        _nchr = new char[BsrFile.ResultsPathLength];
        // This is a fixed 260-char field, which matches the length check in the writing
        // constructor.
        DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].ResultsFilePath, _nchr);
        _memFile.Write(_nchr);

        // Now. the file info of the sources that contributed to resulting file
        DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].ResultsFileHash, _memFile);
        _memFile.Write((int)_phaseSourceFiles[phaseIndex].FilesFormat);

        // Paths and hashes are both written using this count, so SourceFilesHashes needs at least
        // as many entries as SourceFilesPaths.
        int _nsources = _phaseSourceFiles[phaseIndex].SourceFilesPaths.Length;
        _memFile.Write(_nsources);
          
        // Source files paths description
        for (int i = 0; i < _nsources; ++i)
            DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].SourceFilesPaths[i], _memFile);

        // Source files hash descriptors
        for (int i = 0; i < _nsources; ++i)
            DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].SourceFilesHashes[i], _memFile);

        // Connected device list identification
        _memFile.Write(_phaseSourceFiles[phaseIndex].NumberOfDevices);
        // The reader reads this count as Int16, each device id as Int32, and one 64-char name per
        // device. DeviceList and DevicesNames must each hold NumberOfDevices entries.
        for (int i = 0; i < _phaseSourceFiles[phaseIndex].NumberOfDevices; ++i)
        {
            _memFile.Write(_phaseSourceFiles[phaseIndex].DeviceList[i]);
            // ----- Devices names marshaling
            _nchr = new char[BsrFile.PhaseNameLength];
            DataStorageSupport.WriteText(_phaseSourceFiles[phaseIndex].DevicesNames[i], _nchr);
            _memFile.Write(_nchr);
        }

        /* Proceed to write the header */
        DataElement _header = new DataElement(ElementKind.PhaseInfo,
                _sessionHeader.ElementWeights[ElementKind.PhaseInfo],
                _memStream.Length);

        // The header holds only the payload length and must come before the payload, because the
        // reader loads exactly that many bytes and requires all of them to be consumed.
        bsrWriter.Write(_header.ToBytes());

        /* Over the mem stream */
        _memStream.Position = 0;

        // copy the contents to the main file
        _memStream.CopyTo(bsrWriter.BaseStream);

        // dispose the memory stream
        _memStream.Close();

        _memFile.Close();
    }

    /// <summary>
    /// Reads the initial header info from the opened stream.
    /// </summary>
    /// <param name="fsIn">A filestream to the correct data file (assumed to be correct and available)</param>
    private void InitializeBSRFormat(FileStream fsIn)
    {
        char[] _nchr = new char[FormatMarker];

        int _readchars;
        string _initialInfoStr;
        short _headerVersion;

        /* Read the tag in the begining of the file */
        _readchars = _brSessionResults.Read(_nchr, 0, _nchr.Length);
        // Only the start is compared with the BSR and NSR signatures, so whatever fills the rest
        // of the 128 chars doesn't matter.
        _initialInfoStr = DataStorageSupport.ReadText(_nchr);

        /* Read the header version */
        _headerVersion = _brSessionResults.ReadInt16();

        /* Check for the actual type of file (compare with the header version) */
        if ((!_initialInfoStr.StartsWith(BsrHeaderSignature) &&  !_initialInfoStr.StartsWith(NsrHeaderSignature)) ||
            _headerVersion < MinimumFormatVersion)
        {
            MessageBox.Show("The file is not a correct BSR-file");
            // Clearing the flag makes Load return processAborted without touching the closed
            // streams.
            _isCorrectlyInitiated = false;
            _brSessionResults.Close();
            fsIn.Close();

            return;
        }

        _sessionHeader.FormatVersion = _headerVersion;

        /* Check for special cases */
        switch (_sessionHeader.FormatVersion)
        {
            /* ===================================================================== */
            case MinimumFormatVersion:
            // Every accepted version goes through this branch, so versions above 100 are read with
            // the same layout.
            default:
                _sessionHeader.CreatedOn = DataStorageSupport.ReadText(_brSessionResults);
                _sessionHeader.PhaseCount = _brSessionResults.ReadInt16();

                break;
        }

        /* Get the pos of the header */
        _sessionHeader.DataStart = fsIn.Position;

        /* Now. set up the dictionary index for subsequent referencing */
        _sessionHeader.PhaseOffsets = new Dictionary<short, long>();

        this.SetUpPhaseElementsDeclarations();
    }

    /// <summary>
    /// Reads and stores the contents of the next phase element of the file.
    /// </summary>
    private void ProcessDataSetsElements()
    {
        // At end of file this read throws EndOfStreamException, and Load takes that as the normal
        // end of the phase list.
        DataElement _datain = new DataElement(_brSessionResults);

        switch (_datain.ElementType)
        {
            case ElementKind.FileHeader:      /* Descriptor, contains the source file info */

                // This is the same offset Save recorded, just after the FileHeader element. The
                // length check below measures from here, so a 500-byte payload must end 532 bytes
                // later.
                _sessionHeader.PhaseOffsets[_sessionHeader.CurrentPhaseIndex] = _fsSessionResults.Position;

                // The index comes from CurrentPhaseIndex. If the file holds more phase elements
                // than the header's PhaseCount, this goes past the array and Load aborts.
                _phaseSourceFiles[_sessionHeader.CurrentPhaseIndex] = new PhaseInfo();

                this.InstanciateAndReadDataSet(_sessionHeader.CurrentPhaseIndex);

                break;

            default:
                throw new System.IO.FileLoadException("Not a proper type of BSR Data Element.");
        }

        /* Check the data lenght integrity */
        if ((_fsSessionResults.Position - _sessionHeader.PhaseOffsets[_sessionHeader.CurrentPhaseIndex]) != _datain.Length)
        {
            throw new Exception("The file seems to be corrupted");
        }

        // Move on to the next dataset
        _sessionHeader.CurrentPhaseIndex++;
    }

    /// <summary>
    /// Function that reads correctly any phase info block, according to the arrangement
    /// of its elements and whether subsequent sets of information must be read.
    /// </summary>
    /// <param name="currentDataSetIndex">Index of the element to fill in.</param>
    private void InstanciateAndReadDataSet(short currentDataSetIndex)
    {
        DataElement _dataelement = new DataElement(_brSessionResults);
        // PhaseInfo is 1 and FileHeader is -1, so this consumes PhaseInfo elements until it
        // reaches the FileHeader of the following phase.
        while (_dataelement.ElementType > 0)
        {
            /* Read the respective datblocks */
            switch (_dataelement.ElementType)
            {
                case ElementKind.PhaseInfo:
                    ReadPhaseDataSetDescriptor(currentDataSetIndex, _dataelement);

                    break;
                default:
                    throw new System.IO.FileLoadException("Not a proper type of BXR Data Element.");
            }

            // Get the next element if more sets are available
            _dataelement = new DataElement(_brSessionResults);
        }

        // The loop has already read the next phase's FileHeader, so stepping back HeaderSize (32)
        // bytes leaves it for the next ProcessDataSetsElements call. If the loop ends through
        // EndOfStreamException instead, this rewind is skipped and the exception goes up to Load.
        _fsSessionResults.Position = _fsSessionResults.Position - DataElement.HeaderSize;
    }

    /// <summary>
    /// Function that reads, from the main data object stream, a block of information with the
    /// descriptor of the array of phase info including the source file description and the phase
    /// file path 
    /// </summary>
    /// <param name="currentDataSetIndex">Index of the subsequent dataset to propperly fill in the information read</param>
    /// <param name="phHeader">A copy of the parent data element descriptor. Needed to assess the real end of the datablock</param>
    private void ReadPhaseDataSetDescriptor(short currentDataSetIndex, DataElement phHeader)
    {
        // Reading the payload into its own stream moves the file past exactly Length bytes, so a
        // misread field can't shift where the following element starts.
        BinaryReader _memReader = ConvertToMemoryStreamBinaryReader(phHeader);

        const int MAX_ELE_VAL = 100;

        // The fields are read only for blocks with weight 100 or more. A block with a lower weight
        // passes the final check only if its length is 0.
        if (phHeader.Weight >= MAX_ELE_VAL)
        {
            _phaseSourceFiles[currentDataSetIndex].PhaseNumber = _memReader.ReadInt16();

            // Get the cString echo info
            char[] _nchr = _memReader.ReadChars(BsrFile.PhaseNameLength);

            // Decode the char array
            _phaseSourceFiles[currentDataSetIndex].PhaseName = CybeNix.DataStorage.DataStorageSupport.ReadText(_nchr);

            // Get the cString echo info
            _nchr = _memReader.ReadChars(BsrFile.ResultsPathLength);

            // Decode the char array
            _phaseSourceFiles[currentDataSetIndex].ResultsFilePath = CybeNix.DataStorage.DataStorageSupport.ReadText(_nchr);

            _phaseSourceFiles[currentDataSetIndex].ResultsFileHash = _memReader.ReadString();

            _phaseSourceFiles[currentDataSetIndex].FilesFormat = (DataFileFormat)_memReader.ReadInt32();

            int _nsources = _memReader.ReadInt32();
            // Every ReadString entry needs at least one byte for its length prefix, so a count
            // above the remaining bytes can't be valid. Rejecting it here stops a corrupt count
            // from allocating huge arrays.
            if (_nsources < 0 || _nsources > _memReader.BaseStream.Length - _memReader.BaseStream.Position)
            {
                throw new FileLoadException("The phase info DataElement contains an invalid number of source files.");
            }
            string[] _sorcpath = new string[_nsources];
            int _i;
            for (_i = 0; _i < _nsources; _i++)
            {
                _sorcpath[_i] = _memReader.ReadString();
            }
            _phaseSourceFiles[currentDataSetIndex].SourceFilesPaths = _sorcpath;

            string[] _sorchash = new string[_nsources];
            for (_i = 0; _i < _nsources; _i++)
            {
                _sorchash[_i] = _memReader.ReadString();
            }
            _phaseSourceFiles[currentDataSetIndex].SourceFilesHashes = _sorchash;


            // Devices data
            _phaseSourceFiles[currentDataSetIndex].NumberOfDevices = _memReader.ReadInt16();
            int _numdevs = _phaseSourceFiles[currentDataSetIndex].NumberOfDevices;
            // NumberOfDevices comes from ReadInt16, so it can't exceed 32767 and only negative
            // values need rejecting here.
            if (_numdevs < 0)
            {
                throw new FileLoadException("The phase info DataElement contains an invalid number of devices.");
            }

            int[] _devs = new int[_numdevs];
            string[] _devsnames = new string[_numdevs];
            for (_i = 0; _i < _phaseSourceFiles[currentDataSetIndex].NumberOfDevices; _i++)
            {
                _devs[_i] = _memReader.ReadInt32();
                // Get the cString echo info
                _nchr = _memReader.ReadChars(BsrFile.PhaseNameLength);
                _devsnames[_i] = DataStorageSupport.ReadText(_nchr);
            }

            _phaseSourceFiles[currentDataSetIndex].DeviceList = _devs;
            _phaseSourceFiles[currentDataSetIndex].DevicesNames = _devsnames;
        }

        // The memory stream holds exactly Length bytes, so this requires the payload to be read to
        // its last byte.
        if (_memReader.BaseStream.Position != phHeader.Length)
        {
            throw new FileLoadException("The phase info DataElement has not been read successfully.");
        }
    }
    #endregion

    #region publicMethods
    /// <summary>
    /// Closes any opened stream
    /// </summary>
    public void CloseStreams()
    {
        // Only the reading constructor creates the reader, so for an instance built for writing
        // this closes nothing.
        if (_brSessionResults != null)
        {
            _brSessionResults.Close();
            _fsSessionResults.Close();
        }
    }

    /// <summary>
    /// Initiates reading and stores the informationo in the local array
    /// of PhaseInfo objects.
    /// </summary>
    /// <returns>
    /// ProcessResult
    /// </returns>
    public ProcessResult Load()
    {
        // This covers both a file that could not be opened and one whose header was rejected.
        if (!_isCorrectlyInitiated)
        {
            return ProcessResult.UnableToAccomplish;
        }

        ProcessResult _result = ProcessResult.Successful;

        /* Create the array of phase source files */
        _phaseSourceFiles = new PhaseInfo[_sessionHeader.PhaseCount];

        /* Move stream to the source file info beginning */
        if (_fsSessionResults != null)
        {
            /* Read the loaded elements */
            try
            {
                // ============ READ ELEMENTS
                while (true)
                {
                    // This loop ends only through an exception. EndOfStreamException keeps
                    // processFinished, and any other exception is logged and aborts. Entries for
                    // phases not found in the file stay null.
                    this.ProcessDataSetsElements();
                }
            }
            catch (System.IO.EndOfStreamException)
            {
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
                _result = ProcessResult.UnableToAccomplish;
            }

            /* Close the streams */
            _brSessionResults.Close();
        }
        else
        {
            AppMessagesManager.Instance.AddException(new NullReferenceException("Object reference not set to an instance of the object."));

            return ProcessResult.UnableToAccomplish;
        }

        _fsSessionResults.Close();
        return _result;
    }

    /// <summary>
    /// Checks that all the necessary datafile names (source and calibration) are correctly located in the stored paths
    /// This has to do with whether a results file source device data have been manually or accidentally moved or re-located from
    /// the original file path
    /// </summary>
    /// <param name="phFiles"></param>
    /// <returns>ProcessResult</returns>
    public static ProcessResult LocateResultsFiles(PhaseInfo[] phFiles)
    {
        /* check that all files exist for performing actual fusion and averaging */
        for (int j = 0; j < phFiles.Length; j++)
        {
            // The user is prompted once per phase, in order. Answering Yes to a retry repeats the
            // same phase through j--. Cancel or No aborts the whole pass, but paths already
            // updated for earlier phases keep their new values.
            using (System.Windows.Forms.OpenFileDialog _locate = new System.Windows.Forms.OpenFileDialog())
            {
                _locate.Filter = "BXR files (*.bxr)|*.bxr";

                _locate.Title = "Locate the results file for phase No. " + phFiles[j].PhaseNumber.ToString() + " named \"" + phFiles[j].PhaseName + "\"";
                _locate.Multiselect = false;
                _locate.InitialDirectory = Environment.SpecialFolder.Recent.ToString();

                DialogResult _rest = _locate.ShowDialog();

                if (_rest == DialogResult.OK)
                {
                    // Get the file name of the fill file
                    string _loadfile = _locate.FileName;

                    // Open the file for reading and check if the hash is Ok
                    BxrFile _file2Compare = new BxrFile(_loadfile);

                    if (!_file2Compare.CanRead)
                    {
                        DialogResult _check = MessageBox.Show("Unable to open the file " +
                                CybeNix.DataStorage.IOUtilities.GetFileNameFromPath(_loadfile, true) +
                                " for reading.\nWould you like to try again?",
                                "Error",
                                MessageBoxButtons.YesNo);

                        if (_check == DialogResult.Yes)
                        {
                            j--;
                            continue;
                        }

                        return ProcessResult.UserAborted;
                    }

                    // Compute the hash for the read file
                    string _calCompHash = CybeNix.DataStorage.IOUtilities.ComputeHash(_file2Compare.GetHeaderBytes());

                    /* Close the BXR file */
                    _file2Compare.CloseFile();

                    // Only the header bytes of the BXR file are hashed, and they are compared to
                    // the stored hash as an exact, case-sensitive string.
                    if (phFiles[j].ResultsFileHash != _calCompHash)
                    {
                        DialogResult _check = MessageBox.Show("This file seems to be not the proper one.\nWould you like to try again?",
                            "Error",
                            MessageBoxButtons.YesNo);

                        if (_check == DialogResult.Yes)
                        {
                            j--;

                            continue;
                        }

                        return ProcessResult.UserAborted;
                    }
                    else
                    {
                        // The stored path changes only after the hash has matched.
                        phFiles[j].UpdateResultsFilePath(_loadfile);
                    }
                } // END IF OK PRESSED
                else // CANCEL PRESSED
                {
                    return ProcessResult.UserAborted;
                }
            }
        }

        return ProcessResult.Successful;
    }


    /// <summary>
    /// Opens a memory stream and wrap it into a binary reader to retrieve the data associated to the
    /// recently cast data element.
    /// </summary>
    /// <param name="phHeader">The header describing the element we are extracting info from.</param>
    /// <returns></returns>
    private BinaryReader ConvertToMemoryStreamBinaryReader(DataElement phHeader)
    {
        // Length is checked against the remaining bytes and int.MaxValue before the cast, because
        // ReadBytes takes an int count and returns a short array at end of stream instead of
        // failing.
        long _remaining = phHeader.reader.BaseStream.Length - phHeader.reader.BaseStream.Position;
        if (phHeader.Length < 0 || phHeader.Length > _remaining || phHeader.Length > int.MaxValue)
        {
            throw new FileLoadException("The DataElement length exceeds the available file contents.");
        }

        MemoryStream _memStreameBsr = new MemoryStream(phHeader.reader.ReadBytes((int)phHeader.Length));
        BinaryReader _breader = new BinaryReader(_memStreameBsr);

        /* Return the binary reader */
        return _breader;
    }
    #endregion

    #region ClassesAndEnum

    /// <summary>
    /// Structure containing information of the format of the data contained in the current file
    /// This information is stored in the begining of the header file.
    /// </summary>
    /// <ObjectRelCardinality>1</ObjectRelCardinality>
    public struct SessionHeader
    {
        /// <summary>
        ///  Current Version of the header file
        /// </summary>
        public short FormatVersion;
        /// <summary>
        /// Information regarding the platform and the creation date of the file
        /// </summary>
        public string CreatedOn;   
        /// <summary>
        /// Number of datasets within the actual DataFile
        /// </summary>
        public short PhaseCount;           
        /// <summary>
        /// Access to the index of the current dataset
        /// </summary>
        public short CurrentPhaseIndex;            
        /// <summary>
        /// The initial byte of the first phase element
        /// </summary>
        public long DataStart;
        /// <summary>
        /// The start index for data within the file stream
        /// </summary>
        public Dictionary<short, long> PhaseOffsets;
        /// <summary>
        /// Association of each data element identifier to the version
        /// written in its element header
        /// </summary>
        public Dictionary<ElementKind, short> ElementWeights;       
    }

    /// <summary>
    /// Enumerated type with the whole possible Data Elements Identifiers contained in the Local DataFile.
    /// Subsequent enumerators should be added in growing order. The list may not be arbitrarily added.
    /// </summary>
    /// <ObjectRelCardinality>1</ObjectRelCardinality>
    public enum ElementKind : short
    {
        /// <summary>
        /// The phase descriptor element
        /// </summary>
        FileHeader = -1,

        /// <summary>
        /// The phase and source file data
        /// </summary>
        PhaseInfo = 1,
    }

    #region ClassDataElementDescriptor
    /// <summary>
    /// Class wrapper of a general Data Element Descriptor mixed data type. 
    /// Aimed to indetify data elements when they are meant to be printed out
    /// in a file stream.
    /// </summary>
    /// <ObjectRelCardinality>1</ObjectRelCardinality>
    protected class DataElement
    {
        /// <summary>
        /// The byte size of this objects internal structure
        /// </summary>
        public const int HeaderSize = 32;

        /// <summary>
        /// Byte offset of the length field within the element header
        /// </summary>
        public const int LengthFieldOffset = 4;

        /// <summary>
        /// The reader this element was read from
        /// </summary>
        public BinaryReader reader;

        /// <summary>
        /// Data Element Module identifier
        /// </summary>
        public ElementKind ElementType;
        /// <summary>
        /// Data Element Version identifier
        /// </summary>
        public short Weight;
        /// <summary>
        /// Byte representation of the lenght of the data block chuck this element pretends to represent
        /// </summary>
        public long Length;

        /// <summary>
        /// Array of bytes of length 20
        /// </summary>
        public byte[] Reserved;                                /**< Future expansion place holder  */

        internal DataElement(ElementKind elementIndentifier, short versIntent, long length)
        {
            this.ElementType = elementIndentifier;
            this.Weight = versIntent;
            this.Length = length;

            // These 20 zero bytes keep the serialized header at 32 bytes.
            this.Reserved = new byte[20];
        }

        /// <summary>
        /// The numeric reads throw EndOfStreamException if the stream ends first, and Load relies
        /// on this to detect the end of the file.
        /// </summary>
        internal DataElement(BinaryReader inStream)
        {
            reader = inStream;

            this.ElementType = (ElementKind)inStream.ReadInt16();
            this.Weight = inStream.ReadInt16();
            this.Length = inStream.ReadInt64();
            this.Reserved = inStream.ReadBytes(20);
        }

        /// <summary>
        /// This byte array is built from the variables contained in this objects instance
        /// It is created on as-need basis.
        /// </summary>
        public byte[] ToBytes()
        {
            // The output is 2 (type) + 2 (weight) + 8 (length) + 20 reserved = 32 bytes, which
            // matches HeaderSize, and the length starts at byte 4, which matches
            // LengthFieldOffset. Both constants and the reading constructor depend on this field
            // order.
            MemoryStream _datamem = new MemoryStream();
            BinaryWriter _datamemwriter = new BinaryWriter(_datamem);

           _datamemwriter.Write((short)this.ElementType);
           _datamemwriter.Write(this.Weight);
           _datamemwriter.Write(this.Length);
           _datamemwriter.Write(this.Reserved);

            // OBTAIN THE BINARY REPRESENTATION OF THE DIFFERENT ELEMENTS

            byte[] _bytecda = _datamem.ToArray();

            _datamem.Close();

            _datamemwriter.Close();

            return _bytecda;
        }
    }
    #endregion
    #endregion
}
