/*
 * Reads and writes a binary results file that holds, for each recording device, its recording
 * information, processing parameters and analysis results. The write constructors keep the given
 * results in memory. StartSaving or WriteExperimentResults then writes a header and one device
 * element per device, each made of typed, versioned sub-elements. The path constructor reads only
 * the header. ReadExperimentResults then walks the device and sub-element tags in file order and
 * chooses a parser by each tag's type and its own version, so older layouts stay loadable.
 * GetDeviceList, GetDeviceInfos and GetDeviceInfo scan the same tags from dataOffset to read only
 * the recording information.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataProcessing;
using CybeNix.Devices;
using CybeNix.Diagnostic;


namespace CybeNix.DataStorage
{
    /// <summary>
    /// Holds either the results to be written or the results read back, in devResults and devInfo,
    /// both indexed by device position. fileInfo carries the header fields and the running device
    /// index that the write and read loops share.
    /// </summary>
    public class BxrFile
    {
        /// <summary>
        /// Opened by whichever constructor is used. The write pass, the read pass and the device
        /// scans all use it and set its position directly.
        /// </summary>
        private FileStream fileStream;
        /// <summary>
        /// Created only by the path constructor, so the scan methods, GetHeaderBytes and CloseFile
        /// depend on an instance opened for reading.
        /// </summary>
        private BinaryReader fileReader;
        /// <summary>
        /// False when the file could not be opened or its header was rejected. In that case
        /// ReadExperimentResults returns UnableToAccomplish at once.
        /// </summary>
        private bool canRead;
        /// <summary>
        /// Reports whether the write constructors managed to create the file.
        /// </summary>
        private bool canWrite;
        /// <summary>
        /// Set by ReadDeviceDE when the stream ends after a sub-element. It stops the loop in
        /// ReadExperimentResults, which then resets it to false.
        /// </summary>
        private bool isLastDataElementRead;
        /// <summary>
        /// One entry per device. When writing it comes from the constructor arguments; when reading
        /// it is allocated with noOfDevices entries and filled by running index.
        /// </summary>
        private MeaResults[] devResults;
        private MeaRecInfo[] devInfo;
        private BxrFileInfo fileInfo;
        /// <summary>
        /// Plays no part in reading or writing. StartSaving only copies it into
        /// FinishedToSaveEventArgs, which lets a listener match the event to this instance.
        /// </summary>
        private byte threadIndex;

        #region Consts

        /// <summary>
        /// Counted in chars. WriteHeader writes a char array of this length, and ReadHeader reads
        /// the same number of chars back before the version.
        /// </summary>
        public const byte HEADER_BEGINNING_LENGTH = 128;
		public const string HEADER_BEGINNING_TEXT = "CYBENIX eXperiment Results BXR-file";

		//for the back-compatibility with older files
		public const string OLD_HEADER_BEGINNING_TEXT = "NBTMANAGER eXperiment Results NXR-file";

        /// <summary>
        /// Device names are stored as a fixed block of this many chars. This holds in
        /// WriteMeaRecInfo and in both read branches of ReadMeaRecInfo.
        /// </summary>
        public const short DEVICE_NAME_MAX_LENGTH = 64;

        /// <summary>
        /// Stamped into the header of every written file. ReadHeader refuses any file whose header
        /// version is below 110.
        /// </summary>
        public const short ACTUAL_VERSION = 111;
		public const string EXTENSION = ".bxr";
		public const string FILTER_STRING = "BXR files (*.bxr)|*.bxr";

        #endregion

        #region Structs and Enums

        /// <summary>
        /// Header fields plus bookkeeping used while streaming. dataOffset marks where the first
        /// device element starts, deviceIndex is the counter of the write and read loops, and
        /// devicesDataOffset records where each device's payload begins.
        /// </summary>
        public struct BxrFileInfo
        {
            /// <summary>
            /// The defined version of this BXR-file.
            /// </summary>
            public Int16 version;

            /// <summary>
            /// Written as text right after the version. The write constructors fill it with the OS
            /// platform and the creation time in RFC 1123 format.
            /// </summary>
            public string descriptiveText;

            /// <summary>
            /// Sizes devResults and devInfo when reading, so it has to match the number of device
            /// elements that follow the header.
            /// </summary>
            public Int16 noOfDevices;

            /// <summary>
            /// Set by ReadHeader to the stream position just after the header. The device scans and
            /// GetHeaderBytes seek back to it.
            /// </summary>
            public Int64 dataOffset;

            /// <summary>
            /// Indexes the device being written or read. The read loop advances it only after a
            /// device element passes its size check.
            /// </summary>
            public Int16 deviceIndex;

            /// <summary>
            /// Holds the offsets (in bytes of the whole file) of the beginnings of 
            /// the data of the single devices arranged in a Dictionary. The Key is
            /// the device index and the Value is the offset.
            /// </summary>
            public Dictionary<Int16, Int64> devicesDataOffset;

            /// <summary>
            /// Holds the versions of each data element (DE) type.
            /// </summary>
            public Dictionary<BxrDataElements, Int16> dataElementsVersion;
        }

        /// <summary>
        /// The numeric values are the type codes stored in the tags. Only the device element is
        /// negative, and ReadDeviceDE relies on that sign to find where a device's sub-elements
        /// end.
        /// </summary>
        public enum BxrDataElements : short
        {
            BxrDeviceDE = -1,
            BxrRecInfoSDE = 1,
            BxrParamsSDE = 2,
            BxrNoiseInfoSDE = 3,
            BxrArtifactDataSDE = 4,
            BxrSpikeDataSDE = 5,
            BxrBurstDataSDE = 6,
            BxrWaveletDataSDE = 7,
            BxrUserDataSDE = 8,
        }

        /// <summary>
        /// A FileDataTag whose type code is exposed as a BxrDataElements value. Tags are read back
        /// as 32-byte blocks. WriteDeviceData seeks into that block to patch the size of a device
        /// element.
        /// </summary>
        protected class BxrTag : FileDataTag
        {
            internal BxrTag(BxrDataElements type, Int16 version, Int64 size)
                : base((Int16)type, version, size)
            { }

			/// <summary>
			/// Rebuilds a tag from the bytes read from the file. Every read site passes exactly 32
			/// bytes.
			/// </summary>
			internal BxrTag(byte[] tagBytes)
				: base(tagBytes)
			{ }


            /// <summary>
            /// A code not listed in the enum still comes back, as a bare number. ReadDeviceDE
            /// rejects such a code through its default case.
            /// </summary>
            public BxrDataElements BxrDE
            {
                get { return (BxrDataElements)type; }
            }
        }

        #endregion

        // -- EVENTS --

        public class FinishedToSaveEventArgs : EventArgs
        {
            private byte threadIndex;
            private ProcessResult saveResult;

            public byte ThreadIndex
            {
                get { return threadIndex; }
            }

            public ProcessResult SaveResult
            {
                get { return saveResult; }
            }

            public FinishedToSaveEventArgs(byte threadIndex, ProcessResult saveResult)
            {
                this.threadIndex = threadIndex;
                this.saveResult = saveResult;
            }
        }

        // The delegate type declaration.
        public delegate void FinishedToSaveEventHandler(FinishedToSaveEventArgs e);

        /// <summary>
        /// Raised by StartSaving once per call, either after a successful write or after a failure
        /// has been logged.
        /// </summary>
        public event FinishedToSaveEventHandler FinishedToSave;

        // -- PROPERTIES --

        public bool CanRead
        {
            get { return canRead; }
        }

        public bool CanWrite
        {
            get { return canWrite; }
        }

        public Int16 NumberOfDevices
        {
            get { return fileInfo.noOfDevices; }
        }

        public MeaRecInfo[] DevInfo
        {
            get { return devInfo; }
        }

        public MeaResults[] DevResults
        {
            get { return devResults; }
        }

        public byte ThreadIndex
        {
            get { return threadIndex; }
            set { threadIndex = value; }
        }

        #region Constructors

        /// <summary>
        /// This class represents a binary file used to store experiment
        /// analysis results. This constructor opens an existing file
        /// and reads its header.
        /// </summary>
        /// <param name="filePath">The path of the file to be read.</param>
        public BxrFile(string filePath)
        {
            // If opening fails, the message is shown to the user and canRead stays false.
            // ReadHeader is then skipped, so the header fields keep their defaults.
            try
            {
                // ReadWrite access with FileShare.Read. Other handles may read the file while it
                // is open here, but none may write to it.
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                fileReader = new BinaryReader(fileStream);

                canRead = true;  // has to be after the file stream creation
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                canRead = false;
                return;
            }


            // Reads the marker, version, text and device count, and leaves the stream at the first
            // device element. A rejected header makes it close the file and clear canRead.
            ReadHeader(fileStream);

            // Fills the per-element version table in the same way as the write constructors, so
            // fileInfo is complete on every path.
            InitializeIdentificationRequirements();

            // Starts the counter that ReadDeviceData uses to index devResults, devInfo and
            // devicesDataOffset.
            this.fileInfo.deviceIndex = 0;
        }

        /// <summary>
        /// This class represents a binary file used to store experiment
        /// analysis results. A new file will be created if it does not
        /// already exist, otherwise it'll be rewritten.
        /// </summary>
        /// <param name="filePath">The path of the file to be written.</param>
        /// <param name="meaResults">The analysis results of the device.</param>
        /// <param name="meaRecInfo">The recording information of the device.</param>
        public BxrFile(string filePath, MeaResults meaResults, MeaRecInfo meaRecInfo)
        {
            // FileMode.Create truncates an existing file. If creation throws, the constructor
            // returns early and devResults, devInfo and fileInfo stay unset.
            this.canWrite = true;
            try
            {
                this.fileStream = new FileStream(filePath, FileMode.Create);

            }
            catch (Exception)
            {
                this.canWrite = false;
                return;
            }

            // Wraps the single device in one-element arrays, so the multi-device write path serves
            // it unchanged.
            this.devResults = new MeaResults[1] { meaResults };
            this.devInfo = new MeaRecInfo[1] { meaRecInfo };

            this.fileInfo.version = ACTUAL_VERSION;
            // The "R" format gives an RFC 1123 date string, and the platform enum contributes its
            // name.
            this.fileInfo.descriptiveText = Environment.OSVersion.Platform + ", CREATED on: " + DateTime.Now.ToString("R");
            // The header's device count comes from the results array. devInfo needs at least as
            // many entries, because WriteDeviceData indexes both arrays with the same index.
            this.fileInfo.noOfDevices = (Int16)this.devResults.Length;
            // WriteDeviceData fills this with the position just after each device tag. That
            // position is later used to patch the tag's size.
            this.fileInfo.devicesDataOffset = new Dictionary<Int16, Int64>();

            InitializeIdentificationRequirements();
        }



        /// <summary>
        /// This class represents a binary file used to store experiment
        /// analysis results. A new file will be created if it does not
        /// already exist, otherwise it'll be rewritten.
        /// </summary>
        /// <param name="filePath">The path of the file to be written.</param>
        /// <param name="meaResults">The analysis results (for each device).</param>
        /// <param name="meaRecInfo">The recording information (for each device).</param>
        public BxrFile(string filePath, MeaResults[] meaResults, MeaRecInfo[] meaRecInfo)
        {
            canWrite = true;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Create);
            }
            catch (Exception)
            {
                canWrite = false;
                return;
            }

            // The arrays are kept by reference, not copied. devInfo needs an entry for every entry
            // of meaResults.
            devResults = meaResults;
            devInfo = meaRecInfo;

            fileInfo.version = ACTUAL_VERSION;
            fileInfo.descriptiveText = Environment.OSVersion.Platform + ", CREATED on: " + DateTime.Now.ToString("R");
            // The header stores the device count as Int16, so the array length is cast down.
            fileInfo.noOfDevices = (Int16)devResults.Length;
            fileInfo.devicesDataOffset = new Dictionary<Int16, Int64>();

            InitializeIdentificationRequirements();
        }

        #endregion Constructors

        /// <summary>
        /// Sets the version written into each element's tag. Only the writers read this table. The
        /// readers branch on the version found in each tag, so changing a number here changes which
        /// read branch newly written files take.
        /// </summary>
        private void InitializeIdentificationRequirements()
        {
            // Initialize the dictionary of DataElements versions.
            fileInfo.dataElementsVersion = new Dictionary<BxrDataElements, Int16>();

            fileInfo.dataElementsVersion[BxrDataElements.BxrDeviceDE] = 100;
            // Recording-info version 109 selects the ReadMeaRecInfo branches for the stream list
            // (106 and later) and for the double sampling rate (108 and later).
            fileInfo.dataElementsVersion[BxrDataElements.BxrRecInfoSDE] = 109;
            fileInfo.dataElementsVersion[BxrDataElements.BxrParamsSDE] = 103;
            fileInfo.dataElementsVersion[BxrDataElements.BxrNoiseInfoSDE] = 100;
            fileInfo.dataElementsVersion[BxrDataElements.BxrArtifactDataSDE] = 101;
            // Spike-data version 102 makes ReadSpikeData also expect the closing online-computed
            // flag that WriteSpikeData writes.
            fileInfo.dataElementsVersion[BxrDataElements.BxrSpikeDataSDE] = 102;
            // Burst version 112 selects the network-burst layout with channel indexes and
            // per-channel spike counts, which is what WriteBurstData writes.
            fileInfo.dataElementsVersion[BxrDataElements.BxrBurstDataSDE] = 112;
            fileInfo.dataElementsVersion[BxrDataElements.BxrWaveletDataSDE] = 100;

            fileInfo.dataElementsVersion[BxrDataElements.BxrUserDataSDE] = 100;
        }

        #region Write

        /// <summary>
        /// Writes the results to the file and raises the FinishedToSave event.
        /// </summary>
        public void StartSaving()
        {
            // The delegate is copied to a local before the null check. A listener removed on
            // another thread between the check and the call then cannot cause a null invocation.
            FinishedToSaveEventHandler handler;

            try
            {
                // Any exception from the write lands in the catch below. The outcome reaches
                // callers only through the event, not as a return value or an exception.
                WriteExperimentResults();

                handler = FinishedToSave;
                if (handler != null)
                {
                    // Invokes the delegates. 
                    handler(new FinishedToSaveEventArgs(threadIndex, ProcessResult.Successful));
                }
            }
            catch (Exception e)
            {
                // The exception is logged to the application message manager before listeners are
                // told the save could not be completed.
                AppMessagesManager.Instance.AddException(e);

                handler = FinishedToSave;
                if (handler != null)
                {
                    // Invokes the delegates. 
                    handler(new FinishedToSaveEventArgs(threadIndex, ProcessResult.UnableToAccomplish));
                }
            }
        }


        /// <summary>
        /// Writes the implemented data (BXR file DEs) to the disk file.
        /// </summary>
        public void WriteExperimentResults()
        {
            // Causes the cursor to indicate some number of processing tasks. 
            Cursor.Current = Cursors.WaitCursor;


            // Wraps the stream opened by a write constructor. That constructor has to have created
            // the file for this to work.
            BinaryWriter writer = new BinaryWriter(fileStream);

            try
            {
                // The header comes first, then one device element per device in index order. The
                // reader fills devResults in that same order by running index.
                WriteHeader(writer);

                // Write data for all the devices
                for (fileInfo.deviceIndex = 0; fileInfo.deviceIndex < fileInfo.noOfDevices; fileInfo.deviceIndex++)
                    WriteDeviceData(fileInfo.deviceIndex, writer);
            }
            catch (Exception)
            {
                // The failure goes on to the caller; StartSaving logs and reports it.
                throw;
            }
            finally
            {
                // Closing the stream in finally ends writing for this instance, whether or not the
                // write succeeded. Any exception still propagates once the cursor has been
                // restored.
                fileStream.Close();
                writer.Close();

                // restores default cursor
                Cursor.Current = Cursors.Default;
            }
        }

        private void WriteHeader(BinaryWriter writer)
        {
            // The header is built in memory first and then copied to the file in one step.
            MemoryStream headerStream = new MemoryStream();
            BinaryWriter headerWriter = new BinaryWriter(headerStream);

            char[] headerBeginning = new char[HEADER_BEGINNING_LENGTH];

            string header = HEADER_BEGINNING_TEXT;

            // The marker text goes into a fixed 128-char buffer, so ReadHeader can read exactly
            // HEADER_BEGINNING_LENGTH chars whatever the text's length.
            DataStorageSupport.WriteText(header, headerBeginning);
            headerWriter.Write(headerBeginning);
            // After the marker come the Int16 version, the descriptive text and the Int16 device
            // count, the same order in which ReadHeader reads them.
            headerWriter.Write(fileInfo.version);
            DataStorageSupport.WriteText(fileInfo.descriptiveText, headerWriter);
            headerWriter.Write(fileInfo.noOfDevices);

            // Rewinds the buffer, because CopyTo copies from the current position onward.
            headerStream.Position = 0;
            headerStream.CopyTo(writer.BaseStream);

            headerStream.Close();
            headerWriter.Close();
        }

        /// <summary>
        /// Accumulates the device data and writes it to the disk file.
        /// The device data encompasses several data elements.
        /// </summary>
        /// <param name="i">The device index.</param>
        private void WriteDeviceData(Int16 i, BinaryWriter writer)
        {
            // Write the device DataElement (DE) header, to later be rewritten with the completed size

            BxrTag deviceDETag = new BxrTag(BxrDataElements.BxrDeviceDE, fileInfo.dataElementsVersion[BxrDataElements.BxrDeviceDE], 0);

            // Writes the device tag with size 0 as a placeholder. The payload size is known only
            // once all sub-elements have been written.
            writer.Write(deviceDETag.ToArray());

            // Store the data offset (position) of this device's DE
            fileInfo.devicesDataOffset[i] = writer.BaseStream.Position;

            // Write the device DE

            WriteMeaRecInfo(i, writer);

            // Writes the device's user cluster list, tagged as the user data sub-element, which
            // ReadUserCluster reads back.
            WriteFileInfo(i, writer);

            WriteRecParams(i, writer);

            WriteNoiseInfo(i, writer);

            // Beyond the four fixed sub-elements, optional ones are written only for analyses the
            // results report as performed. The reader accepts whatever sub-elements are present,
            // in any order, through its switch.
            if (devResults[i].IsAnalysisPerformed(AnalysesType.ArtifactDetection))
                WriteArtifactData(i, writer);

			if (devResults[i].IsAnalysisPerformed(AnalysesType.SpikeDetection))
				WriteSpikeData(i, writer);

			if (devResults[i].IsAnalysisPerformed(AnalysesType.BurstDetection))
				WriteBurstData(i, writer);

			if (devResults[i].IsAnalysisPerformed(AnalysesType.WaveLetDetection))
				WriteWaveletData(i, writer);
            
            // Write the device DataElement header, now with the completed size
            long position = writer.BaseStream.Position;
            // Seeks into the placeholder tag at its size field: 32 bytes before the payload start
            // plus 4, so 28 bytes before it. If the payload starts at offset 1000 and ends at
            // 5000, the Int64 value 4000 is written at 972. That value is the size ReadDeviceData
            // later checks.
            writer.BaseStream.Seek(fileInfo.devicesDataOffset[i] - sizeof(Int64) * 4 + sizeof(Int32), SeekOrigin.Begin);
            // Get the device DataElement size
            writer.Write(position - fileInfo.devicesDataOffset[i]);
            // Returns to the end of this device's data, so the next device element follows it
            // directly.
            writer.BaseStream.Position = position;
        }

        private void WriteMeaRecInfo(Int16 i, BinaryWriter binWriter)
        {
            // Every buffered writer works the same way: it builds the payload in a MemoryStream,
            // writes a tag carrying the exact buffer length, then copies the buffer. Each tag's
            // size therefore equals the number of bytes that follow it.
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);

            // Device information which don't depend on BXR file version
            writer.Write((int)devInfo[i].SourceFileFormat);
            DataStorageSupport.WriteArray(devInfo[i].SourceFilePaths, writer);
            DataStorageSupport.WriteArray(devInfo[i].SourceFileHashes, writer);
            DataStorageSupport.WriteMeaChip(devInfo[i].MeaChip, writer);
            writer.Write(devInfo[i].DeviceNumber);
            char[] devName = new char[DEVICE_NAME_MAX_LENGTH];
            DataStorageSupport.WriteText(devInfo[i].DeviceName, devName);
            writer.Write(devName);
            writer.Write(devInfo[i].SamplingRate);
            writer.Write(devInfo[i].NRecFrames);
            writer.Write(devInfo[i].MinVoltage);
            writer.Write(devInfo[i].MaxVoltage);
            writer.Write(devInfo[i].InvertedSignal);
            writer.Write((byte)devInfo[i].BitDepth);

            // For each stream
            writer.Write((Int16)devInfo[i].NRecStreams);
            // Each stream is written as an Int16 type followed by its channel list. Only spike
            // streams add their detection parameters, which the reader expects right after the
            // channel list.
            StreamType[] recStreamTypes = devInfo[i].RecStreamTypes;
            for (int j = 0; j < recStreamTypes.Length; j++)
            {
                writer.Write((Int16)recStreamTypes[j]);
                DataStorageSupport.WriteChCoords(devInfo[i].GetRecChs(recStreamTypes[j]), writer);

                // Raw, aggregated and artifact-removed streams carry nothing beyond their channel
                // list.
                switch (recStreamTypes[j])
                {
                    case StreamType.Raw:
                        break;
                    case StreamType.Aggregated:
                        break;
                    case StreamType.Spikes:
                        DataStorageSupport.WriteSpikeDetParams(devInfo[i].SpikeDetParams, writer);
                        break;
                    case StreamType.ArtifactRemoved:
                        break;
                }
            }

            // WRITING THE DATAELEMENT
            BxrTag bxrTag = new BxrTag(BxrDataElements.BxrRecInfoSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrRecInfoSDE], memoryStream.Length);

            binWriter.Write(bxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteFileInfo(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);

            // What this method writes is the device's user clusters, under the BxrUserDataSDE tag.
            UserCluster[] userClusters = devResults[i].UserClusters;

            //___WRITE USERCLUSTER_______
            DataStorageSupport.WriteClusters(userClusters, writer);

            BxrTag bxrTag = new BxrTag(BxrDataElements.BxrUserDataSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrUserDataSDE], memoryStream.Length);

            binWriter.Write(bxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteRecParams(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);

            // Fields follow the order ReadProcessingParams reads them. The checks below test the
            // file version, which is 111 for every file written here, so every optional field is
            // written. The reader gates the same fields on the tag version, 103.
            ProcessingParameters processingParameters = devResults[i].ProcessingParams;

            //___WRITE THE PROCESSING PARAMETERS_______

            writer.Write((Byte)processingParameters.ArtifactDetParams.Algorithm);

            // Reference channels are an Int32 count, then per channel an Int16 row, an Int16
            // column and a float. That makes 8 bytes each, the minimum item size
            // ReadProcessingParams checks.
            writer.Write(processingParameters.ArtifactDetParams.ReferenceChs.Count);
            foreach (KeyValuePair <ChCoord,float> item in processingParameters.ArtifactDetParams.ReferenceChs)
            {
                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);
                writer.Write(item.Value);
            }

            
            writer.Write((Byte)processingParameters.SpikeDetParams.Params.Algorithm);

            // The assignment rule and the overshoot arrived with version 102, and the five Qbd
            // values with 103.
            if (fileInfo.version >= 102)
                writer.Write((Byte)processingParameters.SpikeDetParams.Params.AssignmentRule);

           
            writer.Write(processingParameters.SpikeDetParams.Params.StdDevFactor);
            writer.Write(processingParameters.SpikeDetParams.Params.SwdtSlidingWindowLength);
            writer.Write(processingParameters.SpikeDetParams.Params.PtsdPeakLifetimePeriod);
            writer.Write(processingParameters.SpikeDetParams.Params.RefractoryPeriod);
            writer.Write(processingParameters.SpikeDetParams.Params.IsNoiseUpdated);

            if (fileInfo.version >= 102)
                writer.Write(processingParameters.SpikeDetParams.Params.PtsdOvershoot);

            if (fileInfo.version >= 103)
            {
                writer.Write(processingParameters.SpikeDetParams.Params.QbdThreshold);
                writer.Write(processingParameters.SpikeDetParams.Params.QbdMinAvgAmp);
                writer.Write(processingParameters.SpikeDetParams.Params.QbdMinLenght);
                writer.Write(processingParameters.SpikeDetParams.Params.QbdMaxLenght);
                writer.Write(processingParameters.SpikeDetParams.Params.QbdRepolarizationThreshold);
            }

            // The reader takes these closing fields as Int16, Int16 and float, then byte, Int16,
            // Int16, bool, bool, Int16 and Int16. BinaryWriter picks its overload from the
            // property types, so those types decide whether the sizes match.
            writer.Write(processingParameters.BurstDetParams.MinNoOfIntraSpks);
            writer.Write(processingParameters.BurstDetParams.MaxIntraIsi);
            writer.Write(processingParameters.BurstDetParams.BurstingRateThr);

            writer.Write((Byte)processingParameters.NetBurstDetParams.Algorithm);

            writer.Write(processingParameters.NetBurstDetParams.MinNoOfEngagedChs);
            writer.Write(processingParameters.NetBurstDetParams.MaxCrossEventInterval);
            writer.Write(processingParameters.NetBurstDetParams.AutoDetermineEnd);

            writer.Write(processingParameters.NetBurstDetParams.AdmitRecursiveness);

            writer.Write(processingParameters.NetBurstDetParams.SpikeRateThr);

            writer.Write(processingParameters.NetBurstDetParams.MinDuration);



            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrParamsSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrParamsSDE], memoryStream.Length);

            binWriter.Write(BxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteNoiseInfo(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);


            // Per channel this writes an Int16 row, an Int16 column, then the first two floats of
            // the stored array. Any further values in the array are not written.
            writer.Write(devResults[i].SignalStdAndMean.Count);
            foreach (KeyValuePair<ChCoord, float[]> item in devResults[i].SignalStdAndMean)
            {
                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);
                writer.Write(item.Value[0]);
                writer.Write(item.Value[1]);
            }


            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrNoiseInfoSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrNoiseInfoSDE], memoryStream.Length);

            binWriter.Write(BxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteArtifactData(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);


            // Per channel this writes the coordinates and an Int32 count, then each artifact's
            // start, end, actual value and reference flag.
            writer.Write(devResults[i].ArtifactTrains.Count);
            foreach (KeyValuePair<ChCoord, Artifact[]> item in devResults[i].ArtifactTrains)
            {
                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);
                writer.Write(item.Value.Length);

                for (Int32 j = 0; j < item.Value.Length; j++)
                {
                    writer.Write(item.Value[j].Start);
                    writer.Write(item.Value[j].End);
                    writer.Write(item.Value[j].Actual);

                    writer.Write(item.Value[j].IsReference);
                }
            }


            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrArtifactDataSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrArtifactDataSDE], memoryStream.Length);

            binWriter.Write(BxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteSpikeData(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = null;
			BinaryWriter writer = null;

            // The spike element is streamed rather than buffered whole, so its size is computed
            // first. It is 4 bytes for the channel count and 1 for the closing flag, plus 8 per
            // channel (two Int16 and an Int32) and 12 per spike (Int64 time plus float ISI). Two
            // channels with 3 and 5 spikes give 5 + 16 + 96 = 117.
            long tag_size = 4 + 1;

            foreach (KeyValuePair<ChCoord, Spike[]> item in devResults[i].SpikeTrains)
            {
                tag_size += sizeof(Int16) * 2 + sizeof(Int32);
                tag_size += item.Value.Length * (sizeof(Int64) + sizeof(Single));
            }
            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrSpikeDataSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrSpikeDataSDE], tag_size);
            // Because the tag is written before the data, the precomputed size has to agree with
            // what follows. ReadSpikeData compares it with the bytes it actually consumed.
            binWriter.Write(BxrTag.ToArray());
 
            // No of channels with spike detections
            binWriter.Write(devResults[i].SpikeTrains.Count);

            foreach (KeyValuePair<ChCoord, Spike[]> item in devResults[i].SpikeTrains)
            {

                // Each channel is staged in its own MemoryStream, so the memory used is bounded by
                // the largest single channel rather than the whole element.
                memoryStream = new MemoryStream();
                writer = new BinaryWriter(memoryStream);

                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);

                // No of spikes for Electrode
                writer.Write(item.Value.Length);
                for (Int32 j = 0; j < item.Value.Length; j++)
                {
                    // Each spike has to serialize to the 12 bytes counted above. ReadSpikeData
                    // reads it back as an Int64 followed by a float.
                    writer.Write(((SignalEvent)item.Value[j]).Time);
                    writer.Write(item.Value[j].Isi);
                }

                memoryStream.Position = 0;
                memoryStream.CopyTo(binWriter.BaseStream);

                memoryStream.Dispose();
            }

            // The online-computed flag written after this cleanup is the 1 byte counted in
            // tag_size. The reader expects it from spike version 102.
            if (writer != null)
                writer.Close();
            if (memoryStream != null)
                memoryStream.Close();


            // Whether online spike detections has been computed.
            binWriter.Write(devResults[i].SpikesOnlineComputed);
        }
        
        private void WriteBurstData(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);


            // Channel bursts come first: per burst the amplitude, start, end, spike count, Bp and
            // Ibi. The above-100 branch of ReadBurstData reads them back.
            writer.Write(devResults[i].BurstTrains.Count);
            foreach (KeyValuePair<ChCoord, Burst[]> item in devResults[i].BurstTrains)
            {
                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);
                writer.Write(item.Value.Length);

                for (Int32 j = 0; j < item.Value.Length; j++)
                {
                    writer.Write(item.Value[j].Amplitude);
                    writer.Write(item.Value[j].Start);
                    writer.Write(item.Value[j].End);
                    writer.Write(item.Value[j].NoOfSpikes);
                    writer.Write(item.Value[j].Bp);
                    writer.Write(item.Value[j].Ibi);
                }
            }


            // Network bursts follow in the version 112 layout, with each engaged channel's index
            // and spike count interleaved. NoOfChs drives the loop, so ChIndexes and
            // NoOfSpikesPerCh need at least that many entries.
            NetBurst[] netBursts = devResults[i].NetBursts;
            writer.Write(netBursts.Length);
            for (Int32 j = 0; j < netBursts.Length; j++)
            {
                writer.Write(netBursts[j].Amplitude);
                writer.Write(netBursts[j].Start);
                writer.Write(netBursts[j].End);

                writer.Write(netBursts[j].NoOfChs);
                for (Int32 k = 0; k < netBursts[j].NoOfChs; k++)
                {
                    writer.Write(netBursts[j].ChIndexes[k]);
                    writer.Write(netBursts[j].NoOfSpikesPerCh[k]);
                }

                writer.Write(netBursts[j].TotNoOfSpikes);
                writer.Write(netBursts[j].Inbi);
                writer.Write(netBursts[j].Nbp);
            }

            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrBurstDataSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrBurstDataSDE], memoryStream.Length);

            binWriter.Write(BxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        private void WriteWaveletData(Int16 i, BinaryWriter binWriter)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStream);

            // Per channel this writes the coordinates and a count, then each wavelet's time and
            // value, which are read back as Int64 and Int16.
            writer.Write(devResults[i].WaveletTrains.Count);
            foreach (KeyValuePair<ChCoord, Wavelet[]> item in devResults[i].WaveletTrains)
            {
                writer.Write((Int16)item.Key.Row);
                writer.Write((Int16)item.Key.Col);
                writer.Write(item.Value.Length);

                for (Int32 j = 0; j < item.Value.Length; j++)
                {
                    writer.Write(item.Value[j].Time);
                    writer.Write(item.Value[j].Value);
                }
            }
            
            BxrTag BxrTag = new BxrTag(BxrDataElements.BxrWaveletDataSDE, fileInfo.dataElementsVersion[BxrDataElements.BxrWaveletDataSDE], memoryStream.Length);

            binWriter.Write(BxrTag.ToArray());
            memoryStream.Position = 0;
            memoryStream.CopyTo(binWriter.BaseStream);

            memoryStream.Close();
            writer.Close();
        }

        #endregion Write

        #region Read

        private void ReadHeader(FileStream stream)
        {
            // Reads the fixed-length marker as chars, then the Int16 version, before deciding
            // whether the file is acceptable.
            char[] headerBeginning = new char[HEADER_BEGINNING_LENGTH];
            fileReader.Read(headerBeginning, 0, headerBeginning.Length);
            string header = DataStorageSupport.ReadText(headerBeginning);

            Int16 version = fileReader.ReadInt16();

            // && binds tighter than ||. The file is rejected when neither marker matches, or when
            // the version is below 110 whatever the marker. A version 109 file with the current
            // marker is therefore refused.
            if (!header.StartsWith(HEADER_BEGINNING_TEXT) && !header.StartsWith(OLD_HEADER_BEGINNING_TEXT) || version < 110)
            {
                MessageBox.Show("The file is not a correct BXR-file");
                // On rejection both the reader and the stream are closed and canRead is cleared,
                // so later calls on this instance have to check CanRead first.
                canRead = false;
                fileReader.Close();
                stream.Close();
                return;
            }

            fileInfo.version = version;

            // Always true once the check above has passed. It reads the descriptive text and the
            // Int16 device count.
            if (fileInfo.version >= 110)
            {
                fileInfo.descriptiveText = DataStorageSupport.ReadText(fileReader);
                fileInfo.noOfDevices = fileReader.ReadInt16();
            }

            // Everything before this position is the header. GetHeaderBytes returns exactly these
            // bytes.
            fileInfo.dataOffset = stream.Position;
            fileInfo.devicesDataOffset = new Dictionary<Int16, Int64>();
        }

        /// <summary>
        /// Reads the information contained on the file and stores it
        /// in the device results and device information arrays.
        /// </summary>
        public ProcessResult ReadExperimentResults()
        {
            // A rejected or unopened file returns here, before devResults and devInfo are
            // replaced.
            if(!canRead)
                return ProcessResult.UnableToAccomplish;

            ProcessResult processResult = ProcessResult.Successful;
            // Sized from the header count. Each device element read fills the slot at
            // fileInfo.deviceIndex.
            this.devResults = new MeaResults[fileInfo.noOfDevices];
            this.devInfo = new MeaRecInfo[fileInfo.noOfDevices];

            if (fileStream == null)
            {
                AppMessagesManager.Instance.AddException(new NullReferenceException("Object reference not set to an instance of the object."));
                return ProcessResult.UnableToAccomplish;
            }

            try
            {
                // The loop ends at the end of the last element. An EndOfStreamException, from a
                // truncated file or from ReadCount on an implausible count, is a failure.
                while (!isLastDataElementRead)
                    ReadDeviceData();
            }
            catch (EndOfStreamException e)
            {
                AppMessagesManager.Instance.AddException(e);
                processResult = ProcessResult.UnableToAccomplish;
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
                processResult = ProcessResult.UnableToAccomplish;
            }

            // The file is closed whatever the outcome, so this instance has no open stream for a
            // second read.
            fileReader.Close();
            fileStream.Close();

            // Only the end flag is reset here. fileInfo.deviceIndex keeps the number of devices
            // read.
            isLastDataElementRead = false;

            return processResult;
        }

        /// <summary>
        /// Reads one device element. It reads the tag, reads the sub-elements through ReadDeviceDE,
        /// then checks that exactly the tag's size was consumed before advancing the device index.
        /// </summary>
        private void ReadDeviceData()
        {
            // The device tag gives the payload size, which the final check compares with the bytes
            // consumed since the tag. A payload starting at 1000 with size 4000 must end at 5000,
            // or the file is reported as corrupted.
            Int64 size;

            // Identify the device DataElement
            BxrTag deviceDETag = new BxrTag(fileReader.ReadBytes(32));

            // Each device has to begin with a device tag. Finding a sub-element tag here means the
            // previous device did not end where its size said.
            if (deviceDETag.BxrDE != BxrDataElements.BxrDeviceDE)
                throw new Exception("Not a proper type of BXR Data Element.");

            // Store the data offset (position) of this device's DE
            fileInfo.devicesDataOffset[fileInfo.deviceIndex] = fileStream.Position;

            // Size of the device DataElement (not including its header)
            size = deviceDETag.Size;


            // Read the device DE
            devResults[fileInfo.deviceIndex] = new MeaResults();

            // This function calls next level function which actually checks the beginning of subDataElements
            ReadDeviceDE(fileInfo.deviceIndex);


            //  Check if the position matches the end of the device DataElement

            if (fileStream.Position - fileInfo.devicesDataOffset[fileInfo.deviceIndex] == size)
                fileInfo.deviceIndex++;
            else
                throw new Exception("The file seems to be corrupted");
        }

        /// <summary>
        /// Reads sub-element tags until one with a non-positive type appears, which is the next
        /// device's tag, or until the stream ends.
        /// </summary>
        private void ReadDeviceDE(Int16 meaDevNo)
        {
            // The first tag after the device tag is read unconditionally. If the device has no
            // sub-elements, this tag is the next device's tag and gets stepped back over below.
            BxrTag sdeTag = new BxrTag(fileReader.ReadBytes(32));

            while (sdeTag.BxrDE > 0)
            {
                switch (sdeTag.BxrDE)
                {
                    case BxrDataElements.BxrRecInfoSDE:
                        ReadMeaRecInfo(meaDevNo, sdeTag);
                        break;

                    case BxrDataElements.BxrParamsSDE:
                        ReadProcessingParams(meaDevNo, sdeTag);
                        break;

                    case BxrDataElements.BxrNoiseInfoSDE:
                        ReadSignalStdAndMean(meaDevNo, sdeTag);
                        break;

                    case BxrDataElements.BxrArtifactDataSDE:
                        ReadArtifactData(meaDevNo, sdeTag);

                        break;
                    case BxrDataElements.BxrSpikeDataSDE:
                        ReadSpikeData(meaDevNo, sdeTag);
                        break;

                    case BxrDataElements.BxrBurstDataSDE:
                        ReadBurstData(meaDevNo, sdeTag);
                        break;

                    case BxrDataElements.BxrWaveletDataSDE:
                        ReadWaveletData(meaDevNo, sdeTag);
                        break;


                    case BxrDataElements.BxrUserDataSDE:
                        ReadUserCluster(meaDevNo, sdeTag);
                        break;

                    default:
                        throw new Exception("Not a proper type of BXR Data Element.");
                }


                //  Check if this is the last DataElement in the stream

                if (fileReader.PeekChar() != -1)
                    sdeTag = new BxrTag(fileReader.ReadBytes(32));
                else
                {
                    // PeekChar returns -1 at end of stream. The flag stops ReadExperimentResults,
                    // and since no tag was consumed there is nothing to step back over.
                    isLastDataElementRead = true;
                    return;
                }
            }

            // The tag just read belongs to the next device. Rewinding its 32 bytes lets
            // ReadDeviceData read it again, and puts the position exactly at the end of the
            // current device for the size check.
            fileStream.Position -= 32;  // moves 32 bytes back, after identification
        }


        //  !!!!!!!!!!!!!!!!!!!!!         DataElement reading functions -- START        !!!!!!!!!!!!!!!!!!!!!

        private void ReadMeaRecInfo(short meaDevNo, BxrTag bxrSDE)
        {
            // The whole sub-element is copied into memory first. Positions in this reader are
            // therefore relative to the payload start, and the final check compares against the
            // tag size directly.
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);

            // Version 105 moved the source format to the front and added the stored chip. Older
            // layouts take the else branch.
            if (bxrSDE.Version >= 105)
            {
                Int32 fileFormat = reader.ReadInt32();
                DataFileFormat format = (DataFileFormat)fileFormat;
                string[] sourceFilePaths = DataStorageSupport.ReadStringArray(reader);
                string[] sourceFileHashes = DataStorageSupport.ReadStringArray(reader);
                MeaChip meaChip = DataStorageSupport.ReadMeaChipFromBxr(bxrSDE.Version, reader);
                Int32 devNr = reader.ReadInt32();

                char[] devNameBytes = reader.ReadChars(DEVICE_NAME_MAX_LENGTH);
                string devName = DataStorageSupport.ReadText(devNameBytes);

                // From version 108 the sampling rate is stored as a double. Before that it is an
                // Int32, widened to double here.
                double samplingRate = (bxrSDE.Version >= 108) ? reader.ReadDouble() : reader.ReadInt32();
                Int64 nFrames = reader.ReadInt64();
                double min = reader.ReadDouble();
                double max = reader.ReadDouble();
                double invSignal = reader.ReadDouble();
                int BD = reader.ReadByte();

                this.devInfo[meaDevNo] = new MeaRecInfo(format, sourceFilePaths, sourceFileHashes, devNr, meaChip, samplingRate, nFrames, BD, min, max, invSignal);
                this.devInfo[meaDevNo].DeviceName = devName;

                // v.105 stored the user clusters in this DataElement
                if (bxrSDE.Version == 105)
                {
                    // Version 105 kept the user clusters inside this element and had no stream
                    // list, so the raw stream is built from the chip's layout channels.
                    UserCluster[] ucs = DataStorageSupport.ReadUserClusters(reader);
                    // devResults can be null when this runs from the device scans, before
                    // ReadExperimentResults has allocated it.
                    if (this.devResults != null)
                        this.devResults[meaDevNo].UserClusters = ucs;

                    this.devInfo[meaDevNo].SetRawStream(meaChip.LayoutChs);
                }

                //Device streams (written since v.106)
                if (bxrSDE.Version >= 106)
                {
                    // From version 106 a stream list follows, mirroring WriteMeaRecInfo. It holds
                    // an Int16 count, then per stream an Int16 type and a channel list, and spike
                    // streams add their detection parameters.
                    Int16 numberOfStreams = reader.ReadInt16();

                    for (Int32 i = 0; i < numberOfStreams; i++)
                    {
                        switch ((StreamType)reader.ReadInt16())
                        {
                            case StreamType.Raw:
                                this.devInfo[meaDevNo].SetRawStream(DataStorageSupport.ReadChCoords(reader));
                                break;
                            case StreamType.Aggregated:
                                // The writer stores a channel list for every stream; it is read
                                // past here, as these streams are not kept.
                                DataStorageSupport.ReadChCoords(reader);
                                break;
                            case StreamType.Spikes:
                                this.devInfo[meaDevNo].SetSpikeStream(DataStorageSupport.ReadChCoords(reader), DataStorageSupport.ReadSpikeDetParamsFromBxr(bxrSDE.Version, reader));
                                break;
                            case StreamType.ArtifactRemoved:
                                DataStorageSupport.ReadChCoords(reader);
                                break;
                        }
                    }
                }
            }

            else // Backwards compatibility (before v.105)
            {
                // Before version 105 the device number comes first. It is an Int16 up to version
                // 103 and an Int32 at 104.
                Int32 devNr = (bxrSDE.Version <= 103) ? reader.ReadInt16() : reader.ReadInt32();

                char[] devNameBytes = reader.ReadChars(DEVICE_NAME_MAX_LENGTH);
                string devName = DataStorageSupport.ReadText(devNameBytes);

                DataFileFormat format = (DataFileFormat)reader.ReadInt32();

                // A minimum item size of 1 makes ReadCount reject a negative path count or one
                // larger than the remaining bytes. The hashes reuse the path count, one hash per
                // path.
                string[] sourceFilePaths = new string[ReadCount(reader, 1)];
                for (int i = 0; i < sourceFilePaths.Length; i++)
                    sourceFilePaths[i] = DataStorageSupport.ReadText(reader);

                string[] sourceFileHashes = new string[sourceFilePaths.Length];
                for (int i = 0; i < sourceFilePaths.Length; i++)
                    sourceFileHashes[i] = DataStorageSupport.ReadText(reader);

                ChCoord[] rawChs = DataStorageSupport.ReadChCoords(reader);

                // Obsolete channel layout, read only to move past it
                Int32 rows = reader.ReadInt16();
                Int32 cols = reader.ReadInt16();
                // Each layout cell is one bool byte, so rows times columns has to fit in the
                // remaining payload. A 64 by 64 layout needs 4096 bytes. The product is taken in
                // Int64, so large counts cannot overflow.
                if ((Int64)rows * cols > reader.BaseStream.Length - reader.BaseStream.Position)
                    throw new EndOfStreamException();
                bool[,] layout = new bool[rows, cols];
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                        layout[r, c] = reader.ReadBoolean();
                ManageArrays.ConvertToJagged(layout);

                // One name string follows per layout cell, in the same row-major order as the
                // flags.
                string[,] layoutNames = new string[layout.GetLength(0), layout.GetLength(1)];
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                        layoutNames[r, c] = DataStorageSupport.ReadText(reader);
                ManageArrays.ConvertToJagged(layoutNames);

                // One byte is skipped here, then the Int32 sampling rate and the Int64 frame count
                // are read.
                reader.ReadByte();
                Int32 samplingRate = reader.ReadInt32();
                Int64 nFrames = reader.ReadInt64();

                // Obsolete clusters, read only to move past them
                Cluster[] clusters = new Cluster[reader.ReadInt16()];
                // Each obsolete cluster is a name, a colour and a channel list. They are parsed
                // only to move the reader past them.
                for (int i = 0; i < clusters.Length; i++)
                {
                    clusters[i] = new Cluster();
                    clusters[i].Name = DataStorageSupport.ReadText(reader);

                    // A true flag means a named colour string follows; otherwise four raw bytes
                    // follow. C# evaluates arguments left to right, so Color.FromArgb takes them
                    // as alpha, red, green and blue.
                    if (reader.ReadBoolean())
                        clusters[i].Color = Color.FromName(DataStorageSupport.ReadText(reader));
                    else
                        clusters[i].Color = Color.FromArgb(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());

                    clusters[i].Chs = DataStorageSupport.ReadChCoords(reader);
                }

                /////////////////////////////////////////////////////
                // User Clusters (backwards compatibility from v.102)
                /////////////////////////////////////////////////////

                UserCluster[] userClusters = new UserCluster[0];

                // Version 101 stored one channel list. When that list is not empty, a single green
                // "Valid Chs" cluster is built from ManageChCoords.SubtractChCoords(rawChs, chs).
                // Version 100 yields no clusters.
                if (bxrSDE.Version == 101)
                {
                    ChCoord[] chs = DataStorageSupport.ReadChCoords(reader);
                    if (chs.Length > 0)
                    {
                        ChCoord[] validChs = ManageChCoords.SubtractChCoords(rawChs, chs);
                        userClusters = new UserCluster[1];
                        userClusters[0] = new UserCluster();
                        ((Cluster)userClusters[0]).Color = Color.Green;
                        ((Cluster)userClusters[0]).Name = "Valid Chs";
                        ((Cluster)userClusters[0]).Chs = validChs;
                    }
                }

                // From version 102 the clusters carry their own Int16 count. Each has a name, a
                // colour, channels and, from version 103, a visibility flag.
                if (bxrSDE.Version >= 102)
                {
                    userClusters = new UserCluster[reader.ReadInt16()];
                    for (int i = 0; i < userClusters.Length; i++)
                    {
                        userClusters[i] = new UserCluster();
                        ((Cluster)userClusters[i]).Name = DataStorageSupport.ReadText(reader);

                        if (reader.ReadBoolean())
                            ((Cluster)userClusters[i]).Color = Color.FromName(DataStorageSupport.ReadText(reader));
                        else
                            ((Cluster)userClusters[i]).Color = Color.FromArgb(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());

                        ((Cluster)userClusters[i]).Chs = DataStorageSupport.ReadChCoords(reader);

                        //v.103 included Visible property
                        if (bxrSDE.Version >= 103)
                            userClusters[i].Visible = reader.ReadBoolean();
                    }
                }


                // Values these versions did not store get fixed numbers, passed in the argument
                // positions the 105-and-later branch fills from the file: bit depth, minimum and
                // maximum voltage, and inversion.
                MeaChip meaChip = new ApsMeaChip();    // the chip type was not stored in these versions
                this.devInfo[meaDevNo] = new MeaRecInfo(format, sourceFilePaths, sourceFileHashes, devNr, meaChip, (double)samplingRate, nFrames, 12, -4125, 4125, 1.0);
                this.devInfo[meaDevNo].DeviceName = devName;
                this.devInfo[meaDevNo].SetRawStream(rawChs);

                if (this.devResults != null)
					this.devResults[meaDevNo].UserClusters = userClusters;
            }


            // Every sub-element reader ends with this check: the in-memory payload has to be
            // consumed exactly. Reading too little or too much for the tag's version throws, and
            // ReadExperimentResults reports that as a failed load.
            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info info DataElement has not been red successfully.");
        }

        private void ReadUserCluster(short meaDevNo, BxrTag bxrTag)
        {
            // The payload is copied out of the file before the version check, so even an element
            // skipped for a version below 100 still moves the file past it.
            BinaryReader reader = GetMemoryReader(bxrTag, this.fileReader);

            if (bxrTag.Version < 100)
                return;

            this.devResults[meaDevNo].UserClusters = DataStorageSupport.ReadUserClusters(reader);
        }

        /// <summary>
        /// From version 100 the layout is: artifact algorithm and reference channels, spike
        /// detection parameters, then channel burst parameters. Version 101 adds the network-burst
        /// block. The fields of versions 102 and 103 sit where WriteRecParams puts them.
        /// </summary>
        private void ReadProcessingParams(Int16 meaDevNo, BxrTag bxrSDE)
        {
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);

            if (bxrSDE.Version >= 100)
            {
                this.devResults[meaDevNo].ProcessingParams.ArtifactDetParams.Algorithm = (ArtifactDetectionAlgorithm)reader.ReadByte();

                Dictionary<ChCoord, float> reference_chs = new Dictionary<ChCoord, float>();
                // Each reference channel needs at least 8 bytes: two Int16 coordinates and a
                // float. A duplicate coordinate overwrites the earlier value in the dictionary.
                int count = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Single));
                for (int i = 0; i < count; i++)
                {
                    ChCoord ch = new ChCoord(reader.ReadInt16(),reader.ReadInt16());
                    reference_chs[ch] = reader.ReadSingle();
                }
                this.devResults[meaDevNo].ProcessingParams.ArtifactDetParams.ReferenceChs = reference_chs;

                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.Algorithm = (SpikeDetectionAlgorithm)reader.ReadByte();

                if (bxrSDE.Version >= 102)
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.AssignmentRule = (SpikeAssignmentRule)reader.ReadByte();

                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.StdDevFactor = reader.ReadSingle();
                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.SwdtSlidingWindowLength = reader.ReadSingle();
                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.PtsdPeakLifetimePeriod = reader.ReadSingle();
                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.RefractoryPeriod = reader.ReadSingle();

                this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.IsNoiseUpdated = reader.ReadBoolean();

                if (bxrSDE.Version >= 102)
                {
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.PtsdOvershoot = reader.ReadSingle();
                }
                if (bxrSDE.Version >= 103)
                {
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.QbdThreshold = reader.ReadSingle();
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.QbdMinAvgAmp = reader.ReadSingle();
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.QbdMinLenght = reader.ReadSingle();
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.QbdMaxLenght = reader.ReadSingle();
                    this.devResults[meaDevNo].ProcessingParams.SpikeDetParams.Params.QbdRepolarizationThreshold = reader.ReadSingle();
                }
                this.devResults[meaDevNo].ProcessingParams.BurstDetParams.MinNoOfIntraSpks = reader.ReadInt16();
                this.devResults[meaDevNo].ProcessingParams.BurstDetParams.MaxIntraIsi = reader.ReadInt16();
                this.devResults[meaDevNo].ProcessingParams.BurstDetParams.BurstingRateThr = reader.ReadSingle();
            }

            if (bxrSDE.Version >= 101)
            {
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.Algorithm = (NetBurstDetectionAlgorithm)reader.ReadByte();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.MinNoOfEngagedChs = reader.ReadInt16();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.MaxCrossEventInterval = reader.ReadInt16();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.AutoDetermineEnd = reader.ReadBoolean();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.AdmitRecursiveness = reader.ReadBoolean();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.SpikeRateThr = reader.ReadInt16();
                this.devResults[meaDevNo].ProcessingParams.NetBurstDetParams.MinDuration = reader.ReadInt16();
            }

            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been red successfully.");
        }

        private void ReadSignalStdAndMean(Int16 meaDevNo, BxrTag bxrSDE)
        {
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);

            if (bxrSDE.Version >= 100)
            {
                // Each noise entry needs 12 bytes: two Int16 coordinates and two floats.
                Int32 items = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Single) * 2);
                Dictionary<ChCoord, float[]> signalStdAndMean = new Dictionary<ChCoord, float[]>();
                for (Int32 j = 0; j < items; j++)
                {
                    ChCoord chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    float[] meanAndStd = new float[2]
                                         {
                                             reader.ReadSingle(),
                                             reader.ReadSingle()
                                         };
                    signalStdAndMean[chCoord] = meanAndStd;
                }
                this.devResults[meaDevNo].SignalStdAndMean = signalStdAndMean;
                // Marks the standard deviation and mean as loaded, as the other readers do for
                // their own analysis types.
                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.StdAndMean);
            }

            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been red successfully.");
        }

        private void ReadArtifactData(Int16 meaDevNo, BxrTag bxrSDE)
        {
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);

            if (bxrSDE.Version >= 100)
            {
                // Each channel needs at least 8 bytes: two Int16 coordinates and the Int32
                // artifact count. Each artifact is checked against 24 bytes, its three Int64
                // values, because version 100 has no reference flag.
                Int32 items = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Int32));
                Dictionary<ChCoord, Artifact[]> artifactTrains = new Dictionary<ChCoord, Artifact[]>();

                for (int i = 0; i < items; i++)
                {
                    ChCoord chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    Int32 dictLength = ReadCount(reader, sizeof(Int64) * 3);
                    Artifact[] artifacts = new Artifact[dictLength];

                    for (int k = 0; k < dictLength; k++)
                    {
                        Int64 start = reader.ReadInt64();
                        Int64 end = reader.ReadInt64();
                        Int64 actual = reader.ReadInt64();
                        // The file order is start, end, actual, but the constructor takes actual
                        // first.
                        artifacts[k] = new Artifact(actual, start, end);

                        // the reference flag is stored since v.101
                        if (bxrSDE.Version > 100)
                            artifacts[k].IsReference = reader.ReadBoolean();
                    }

                    artifactTrains[chCoord] = artifacts;
                }

                this.devResults[meaDevNo].ArtifactTrains = artifactTrains;
                // Artifact regions are not stored in the file. They are recomputed from the loaded
                // trains.
                this.devResults[meaDevNo].ArtifactRegions = Functions.CalcArtifactRegions(artifactTrains);

                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.ArtifactDetection);
            }

            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been red successfully.");
        }

        private void ReadSpikeData(Int16 meaDevNo, BxrTag bxrSDE)
        {
        	BinaryReader reader=null;
            Int64 startPosition;

			// big tags should be directly assigned to the next level reader to avoid memory overload
            if (bxrSDE.Size > Int32.MaxValue)
            {
            	// Elements over Int32.MaxValue bytes cannot go through GetMemoryReader, so they
            	// are parsed straight from the file. startPosition lets the final check measure
            	// consumed bytes in both modes. In this mode ReadCount checks counts against the
            	// rest of the whole file, not just the element.
            	reader = this.fileReader;
                startPosition = this.fileReader.BaseStream.Position;
            }
            else
            {
            	reader = GetMemoryReader(bxrSDE, this.fileReader);
                // In memory the payload starts at position 0.
                startPosition = 0;
            }

            // Version 100 stored an extra float per spike before the ISI, so each spike needs 16
            // bytes. That float is read and thrown away.
            if (bxrSDE.Version == 100)
            {
                Dictionary<ChCoord, Spike[]> spikeTrains0 = new Dictionary<ChCoord, Spike[]>();
                int count = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Int32));

                for (int j = 0; j < count; j++)
                {
                    ChCoord chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    Int32 dictLength = ReadCount(reader, sizeof(Int64) + sizeof(Single) * 2);
                    Spike[] spikes = new Spike[dictLength];

                    for (int k = 0; k < dictLength; k++)
                    {
                        spikes[k] = new Spike(reader.ReadInt64());
                        //-------For backward compatibility with old BXR-files
                        reader.ReadSingle();
                        //-------For backward compatibility with old BXR-files
                        spikes[k].Isi = reader.ReadSingle();
                    }

                    spikeTrains0[chCoord] = spikes;
                }

                this.devResults[meaDevNo].SpikeTrains = spikeTrains0;
                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.SpikeDetection);
            }
            else if (bxrSDE.Version >= 101)
            {
                // From version 101 a spike is an Int64 time plus a float ISI, 12 bytes, as
                // WriteSpikeData writes it. Version 102 adds a closing flag telling whether online
                // detections were computed.
                Int32 items = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Int32));
                Dictionary<ChCoord, Spike[]> spikeTrains = new Dictionary<ChCoord, Spike[]>();

                for (Int32 j = 0; j < items; j++)
                {
                    ChCoord chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    Int32 dictLength = ReadCount(reader, sizeof(Int64) + sizeof(Single));
                    Spike[] spikes = new Spike[dictLength];

                    for (Int32 k = 0; k < dictLength; k++)
                    {
                        spikes[k] = new Spike(reader.ReadInt64());
                        spikes[k].Isi = reader.ReadSingle();
                    }

                    spikeTrains[chCoord] = spikes;
                }

                this.devResults[meaDevNo].SpikeTrains = spikeTrains;
                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.SpikeDetection);

                if (bxrSDE.Version >= 102)
                    this.devResults[meaDevNo].SpikesOnlineComputed = reader.ReadBoolean();
            }

            if (reader.BaseStream.Position - startPosition != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been red successfully.");
        }

        private void ReadBurstData(Int16 meaDevNo, BxrTag bxrSDE)
        {
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);

            if (bxrSDE.Version >= 100)
            {
                Int32 items = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Int32));
                Dictionary<ChCoord, Burst[]> burstTrains = new Dictionary<ChCoord, Burst[]>();

                for (Int32 i = 0; i < items; i++)
                {
                    ChCoord chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    // The 30-byte minimum per burst is the float layout: three floats, two Int64
                    // and an Int16. Version 100 bursts store doubles and are larger, so for them
                    // the check is looser.
                    Int32 dictLength = ReadCount(reader, sizeof(Single) * 3 + sizeof(Int64) * 2 + sizeof(Int16));
                    Burst[] bursts = new Burst[dictLength];

                    for (Int32 k = 0; k < dictLength; k++)
                    {
                        // Versions above 100 store the amplitude, Bp and Ibi as floats. Version
                        // 100 used doubles, which the else branch narrows to float.
                        if (bxrSDE.Version > 100)
                        {
                            bursts[k].Amplitude = reader.ReadSingle();
                            bursts[k].Start = reader.ReadInt64();
                            bursts[k].End = reader.ReadInt64();
                            bursts[k].NoOfSpikes = reader.ReadInt16();
                            bursts[k].Bp = reader.ReadSingle();
                            bursts[k].Ibi = reader.ReadSingle();
                        }
                        else
                        {
                            // v.100 stored the values as double
                            bursts[k].Amplitude = (float)reader.ReadDouble();
                            bursts[k].Start = reader.ReadInt64();
                            bursts[k].End = reader.ReadInt64();
                            bursts[k].NoOfSpikes = reader.ReadInt16();
                            bursts[k].Bp = (float)reader.ReadDouble();
                            bursts[k].Ibi = (float)reader.ReadDouble();
                        }
                    }

                    burstTrains[chCoord] = bursts;
                }

                this.devResults[meaDevNo].BurstTrains = burstTrains;
                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.BurstDetection);
            }


            // Read Network Bursts
            switch (bxrSDE.Version)
            {
                // Network bursts are read only for versions 110, 111 and 112. Each needs at least
                // 34 bytes: three floats, two Int64 times, the Int16 channel count and the Int32
                // total spike count. Version 110 stores no channel indexes.
                case 110:
                    Int32 items1 = ReadCount(reader, sizeof(Single) * 3 + sizeof(Int64) * 2 + sizeof(Int16) + sizeof(Int32));
                    NetBurst[] nbs = new NetBurst[items1];

                    for (Int32 j = 0; j < items1; j++)
                    {
                        nbs[j].Amplitude = reader.ReadSingle();
                        nbs[j].Start = reader.ReadInt64();
                        nbs[j].End = reader.ReadInt64();

                        nbs[j].NoOfChs = reader.ReadInt16();

                        nbs[j].TotNoOfSpikes = reader.ReadInt32();
                        nbs[j].Inbi = reader.ReadSingle();
                        nbs[j].Nbp = reader.ReadSingle();
                    }

                    this.devResults[meaDevNo].NetBursts = nbs;
                    this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.NetBurstDetection);
                    break;

                case 111:
                    // Version 111 adds the channel index list but no per-channel spike counts.
                    // ReparseVersion rebuilds those counts from the loaded spike trains.
                    Int32 items2 = ReadCount(reader, sizeof(Single) * 3 + sizeof(Int64) * 2 + sizeof(Int16) + sizeof(Int32));
                    NetBurst[] nbs2 = new NetBurst[items2];

                    for (Int32 j = 0; j < items2; j++)
                    {
                        nbs2[j].Amplitude = reader.ReadSingle();
                        nbs2[j].Start = reader.ReadInt64();
                        nbs2[j].End = reader.ReadInt64();

                        nbs2[j].NoOfChs = reader.ReadInt16();
                        nbs2[j].ChIndexes = new ushort[nbs2[j].NoOfChs];
                        for (Int32 k = 0; k < nbs2[j].NoOfChs; k++)
                            nbs2[j].ChIndexes[k] = reader.ReadUInt16();

                        nbs2[j].TotNoOfSpikes = reader.ReadInt32();
                        nbs2[j].Inbi = reader.ReadSingle();
                        nbs2[j].Nbp = reader.ReadSingle();
                    }

                    this.devResults[meaDevNo].NetBursts = nbs2;


                    // Must run after NetBursts is assigned. It maps the channel indexes through
                    // devInfo's raw channels and counts spikes in devResults. The recording info
                    // and spike elements therefore have to come before this element in the device,
                    // which is the order the writer uses.
                    this.ReparseVersion(meaDevNo, 111, 112);

                    this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.NetBurstDetection);
                    break;

                case 112:
                    // Version 112, as WriteBurstData writes it: per engaged channel a UInt16 index
                    // and an Int32 spike count, interleaved.
                    Int32 items3 = ReadCount(reader, sizeof(Single) * 3 + sizeof(Int64) * 2 + sizeof(Int16) + sizeof(Int32));
                    NetBurst[] nbs3 = new NetBurst[items3];

                    for (Int32 j = 0; j < items3; j++)
                    {
                        nbs3[j].Amplitude = reader.ReadSingle();
                        nbs3[j].Start = reader.ReadInt64();
                        nbs3[j].End = reader.ReadInt64();

                        nbs3[j].NoOfChs = reader.ReadInt16();
                        nbs3[j].ChIndexes = new ushort[nbs3[j].NoOfChs];
                        nbs3[j].NoOfSpikesPerCh = new Int32[nbs3[j].NoOfChs];
                        for (Int32 k = 0; k < nbs3[j].NoOfChs; k++)
                        {
                            nbs3[j].ChIndexes[k] = reader.ReadUInt16();
                            nbs3[j].NoOfSpikesPerCh[k] = reader.ReadInt32();
                        }

                        nbs3[j].TotNoOfSpikes = reader.ReadInt32();
                        nbs3[j].Inbi = reader.ReadSingle();
                        nbs3[j].Nbp = reader.ReadSingle();
                    }

                    this.devResults[meaDevNo].NetBursts = nbs3;
                    this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.NetBurstDetection);
                    break;
            }


            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been red successfully.");
        }

        private void ReadWaveletData(Int16 meaDevNo, BxrTag bxrSDE)
        {
            BinaryReader reader = GetMemoryReader(bxrSDE, this.fileReader);
            Dictionary<ChCoord, Wavelet[]> waveletTrains;
            Int32 items, waveletTrainLength;
            ChCoord chCoord;

            if (bxrSDE.Version >= 100)
            {
                // Each wavelet is an Int64 time and an Int16 value, 10 bytes. That is the minimum
                // used for each channel's count.
                items = ReadCount(reader, sizeof(Int16) * 2 + sizeof(Int32));
                waveletTrains = new Dictionary<ChCoord, Wavelet[]>();

                for (Int32 j = 0; j < items; j++)
                {
                    chCoord = new ChCoord(reader.ReadInt16(), reader.ReadInt16());
                    waveletTrainLength = ReadCount(reader, sizeof(Int64) + sizeof(Int16));

                    Wavelet[] wavelets = new Wavelet[waveletTrainLength];

                    for (int i = 0; i < waveletTrainLength; i++)
                    {
                        wavelets[i].Time = reader.ReadInt64();
                        wavelets[i].Value = reader.ReadInt16();
                    }
                    waveletTrains[chCoord] = wavelets;
                }

                this.devResults[meaDevNo].WaveletTrains = waveletTrains;
                this.devResults[meaDevNo].AnalysisResultLoaded(AnalysesType.WaveLetDetection);
            }

            if (reader.BaseStream.Position != bxrSDE.Size)
                throw new Exception("The experiment info parameters DataElement has not been read successfully.");

        }

        #endregion Read
				
		/// <summary>
		/// Scans from dataOffset once per device. It skips tags by their size until it finds a
		/// device tag, then skips sub-elements until the recording info, which it reads into
		/// devInfo[i] to take the device number. ReadMeaRecInfo stores into devInfo, so devInfo has
		/// to hold noOfDevices slots already. On an error the exception is logged and the list is
		/// returned as far as it was filled.
		/// </summary>
		public Int32[] GetDeviceList()
		{
			FileStream fs = fileStream;
			long position;
			Int32[] deviceList;


			position = fileInfo.dataOffset;

			fs.Position = position;

			deviceList = new Int32[fileInfo.noOfDevices];


			try
			{
				int i = 0;
				while (i < deviceList.Length)
				{
					BxrTag tag = new BxrTag(fileReader.ReadBytes(32));


					// Seeking by tag.Size over a non-device tag jumps past that element's payload
					// to the next tag. After a recording info has been read, this is how the
					// device's remaining sub-elements are passed over.
					while (tag.BxrDE != BxrDataElements.BxrDeviceDE) // in case of miss-aligment
					{
						// Look for the beginning of the device DE
						fs.Seek(tag.Size, SeekOrigin.Current);
						tag = new BxrTag(fileReader.ReadBytes(32));
					}

					// The tag after a device tag is the device's first sub-element tag. The device
					// tag's size covers the whole device, so this tag is read rather than skipped.
					tag = new BxrTag(fileReader.ReadBytes(32));


					while (tag.BxrDE != BxrDataElements.BxrRecInfoSDE)
					{
						fs.Seek(tag.Size, SeekOrigin.Current);
						tag = new BxrTag(fileReader.ReadBytes(32));
					}

					ReadMeaRecInfo((short)i, tag);

					deviceList[i] = devInfo[i].DeviceNumber;


					i++;
				}
			}
			catch (Exception e)
			{
				AppMessagesManager.Instance.AddException(e);
			}
			finally
			{
				// The stream is left at dataOffset whatever happens, so a following
				// ReadExperimentResults starts at the first device.
				fileStream.Position = fileInfo.dataOffset;
			}

			return deviceList;
		}
		
        /// <summary>
        /// Runs the same scan as GetDeviceList, but allocates devInfo first and returns it. Entries
        /// not reached before an error stay null.
        /// </summary>
        public MeaRecInfo[] GetDeviceInfos()
        {
            FileStream fs = fileStream;
            long position;


            position = fileInfo.dataOffset;

            fs.Position = position;



            devInfo = new MeaRecInfo[fileInfo.noOfDevices];


            try
            {
                short i = 0;
                while (i < devInfo.Length)
                {
                    BxrTag tag = new BxrTag(fileReader.ReadBytes(32));


                    while (tag.BxrDE != BxrDataElements.BxrDeviceDE) // in case of miss-aligment
                    {
                        // Look for the beginning of the device DE
                        fs.Seek(tag.Size, SeekOrigin.Current);
                        tag = new BxrTag(fileReader.ReadBytes(32));
                    }

                    tag = new BxrTag(fileReader.ReadBytes(32));


                    while (tag.BxrDE != BxrDataElements.BxrRecInfoSDE)
                    {
                        fs.Seek(tag.Size, SeekOrigin.Current);
                        tag = new BxrTag(fileReader.ReadBytes(32));
                    }

                    ReadMeaRecInfo(i, tag);

                    i++;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            finally
            {
                fileStream.Position = fileInfo.dataOffset;
            }

            return devInfo;
        }

        /// <summary>
        /// Reads each device's recording info into devInfo[0] in turn until its DeviceNumber equals
        /// meaDevNo. devInfo must therefore already exist with at least one slot, and its first
        /// entry gets overwritten. Without a match the loop can end only through an exception,
        /// which is logged, and devInfo[0] as last read is returned.
        /// </summary>
        public MeaRecInfo GetDeviceInfo(Int16 meaDevNo)
        {
            fileStream.Position = fileInfo.dataOffset;
            bool isLookingFinished = false;

            try
            {
                while (!isLookingFinished)
                {
                    BxrTag tag = new BxrTag(fileReader.ReadBytes(32));

                    while (tag.BxrDE != BxrDataElements.BxrDeviceDE) // in case of miss-aligment
                    {
                        fileStream.Seek(tag.Size, SeekOrigin.Current);
                        // Look for the beginning of the device DE
                        tag = new BxrTag(fileReader.ReadBytes(32));
                    }

                    tag = new BxrTag(fileReader.ReadBytes(32));
                    while (tag.BxrDE != BxrDataElements.BxrRecInfoSDE)
                    {
                        fileStream.Seek(tag.Size, SeekOrigin.Current);
                        tag = new BxrTag(fileReader.ReadBytes(32));
                    }

                    ReadMeaRecInfo(0, tag);

                    if (meaDevNo == devInfo[0].DeviceNumber)
                        isLookingFinished = true;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            finally
            {
                fileStream.Position = fileInfo.dataOffset;
            }

            return devInfo[0];
        }

        /// <summary>
        /// Returns the raw header bytes from offset 0 up to dataOffset, and leaves the stream at
        /// dataOffset.
        /// </summary>
        public byte[] GetHeaderBytes()
        {
            FileStream fs = fileStream;
            Int64 position = 0;
            byte[] data;


            fs.Position = position;
            data = fileReader.ReadBytes((Int32)fileInfo.dataOffset);

			fs.Position = fileInfo.dataOffset;

            return data;
        }

        /// <summary>
        /// Copies length bytes in chunks of 100,000,000 bytes, so no single buffer grows beyond
        /// that. For 250,000,000 bytes that is two full chunks, then 250,000,000 % 100,000,000 =
        /// 50,000,000. Neither wrapper is closed, so both streams stay open for the caller.
        /// </summary>
        private void CopyLargeFile(FileStream source, FileStream destination, Int64 length)
        {
            BinaryReader sourceReader = new BinaryReader(source);
            BinaryWriter destinationWriter = new BinaryWriter(destination);
            byte[] temp;
            Int64 lengthLeft = length;
            Int64 LARGE_NUMBER = 100000000;    // 100 Mbytes

            if (lengthLeft > LARGE_NUMBER)
            {
                Int32 steps = (Int32)(length / LARGE_NUMBER);
                for (Int32 i = 0; i < steps; i++)
                {
                    temp = sourceReader.ReadBytes((Int32)LARGE_NUMBER);
                    destinationWriter.Write(temp);
                }

                temp = sourceReader.ReadBytes((Int32)(length % LARGE_NUMBER));
                destinationWriter.Write(temp);
            }
            else
            {
                temp = sourceReader.ReadBytes((Int32)length);
                destinationWriter.Write(temp);
            }
        }

        /// <summary>
        /// Only instances opened for reading have a fileReader. For those, the reader and then the
        /// stream are closed.
        /// </summary>
        public void CloseFile()
        {
            if (fileReader != null)
            {
                fileReader.Close();
                fileStream.Close();
            }
        }


        #region Other

        /// <summary>
        /// Shows an information box, then upgrades data in memory according to oldVersion. For 111
        /// it recomputes each network burst's per-channel spike counts over the burst's time span,
        /// and flags the network-burst results as new through NewAnalysisResults.
        /// </summary>
        private void ReparseVersion(Int16 meaDevNo, Int16 oldVersion, Int16 futureVersion)
        {
            MessageBox.Show("The BXR-file being loaded is of an old version \nand will be updated to the current one.",
                "Conversion Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);

            switch (oldVersion)
            {
                case 111:
                    // Re-create the no. of spikes per channel in each network burst
                    {
                        NetBurst[] nbs = this.devResults[meaDevNo].NetBursts;
                        for (Int32 j = 0; j < nbs.Length; j++)
                        {
                            ChCoord[] chs = ManageChCoords.GetChannels(this.devInfo[meaDevNo].RawRecChs, nbs[j].ChIndexes);
                            nbs[j].NoOfSpikesPerCh = this.devResults[meaDevNo].CountSpikes(chs, nbs[j].Start, nbs[j].End);
                        }
                    }

                    this.devResults[meaDevNo].NewAnalysisResults(AnalysesType.NetBurstDetection);
                    break;

                case 112:
                    break;
            }
        }


        /// <summary>
        /// Copies a sub-element's payload into a MemoryStream, moving the file reader past it, and
        /// returns a reader over the copy. Negative sizes or sizes over Int32.MaxValue throw. If
        /// the file holds fewer bytes than the tag claims, only the rest is copied, and the
        /// caller's position check or an EndOfStreamException then fails the element.
        /// </summary>
        private BinaryReader GetMemoryReader(BxrTag tag, BinaryReader reader_original)
        {
            if (tag.Size < 0 || tag.Size > Int32.MaxValue)
                throw new Exception("The file seems to be corrupted");

            Int64 available = reader_original.BaseStream.Length - reader_original.BaseStream.Position;
            MemoryStream memoryStream = new MemoryStream(reader_original.ReadBytes((Int32)Math.Min(tag.Size, Math.Max(available, 0))));
            BinaryReader reader = new BinaryReader(memoryStream);

            return reader;
        }

        /// <summary>
        /// Reads an Int32 item count and rejects it if it is negative or if that many items of at
        /// least minItemSize bytes cannot fit in what is left of the stream. The product is taken
        /// in Int64, since 300,000,000 items of 12 bytes is 3.6e9, beyond Int32. Failing before any
        /// allocation keeps a corrupt count from creating a huge array.
        /// </summary>
        private static Int32 ReadCount(BinaryReader reader, Int32 minItemSize)
        {
            Int32 count = reader.ReadInt32();
            if (count < 0 || (Int64)count * minItemSize > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new EndOfStreamException();
            return count;
        }
        
        /// <summary>
        /// Asks the user, device by device, for the raw data file. A chosen file is accepted only
        /// when its hash equals the first stored source hash, and the device's source paths are
        /// then replaced by that single path. Cancelling a dialog, or declining a retry after a
        /// mismatch, returns UnableToAccomplish at once. Otherwise the result reflects only the
        /// last device's path update, since each update overwrites it.
        /// </summary>
        public static ProcessResult RelocateRawData(MeaRecInfo[] devInfoTmp)
        {
            ProcessResult returedValue = ProcessResult.Successful;

            for(Int32 i=0; i<devInfoTmp.Length; i++)
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    // Only the Brw format sets a filter and a title. Any other format shows the
                    // dialog with its defaults.
                    switch (devInfoTmp[i].SourceFileFormat)
                    {
                        case DataFileFormat.Brw:
                            ofd.Filter = "Brw files (*.brw)|*.brw";
                            ofd.Title = "Locate the raw data file for device No. " + devInfoTmp[i].DeviceNumber + " named \"" + devInfoTmp[i].DeviceName + "\"";
                            ofd.Multiselect = false;
                            break;

                        case DataFileFormat.Unknown:
                        default:
                            break;
                    }

                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Recent);

                    DialogResult validation = ofd.ShowDialog();

                    if (validation == DialogResult.OK)
                    {
                        string[] filePath = new string[1] { ofd.FileName };

                        // Only the first stored hash is compared, so SourceFileHashes needs at
                        // least one entry.
                        if (devInfoTmp[i].SourceFileHashes[0] == IOUtilities.GetBrwFileHash(filePath[0]))
                        {
                            if (!devInfoTmp[i].UpdateSourceFilePaths(filePath))
                                returedValue = ProcessResult.UnableToAccomplish;
                            else
                                returedValue = ProcessResult.Successful;
                        }

                        else
                        {
                            DialogResult question = MessageBox.Show("This file seems to be not the proper one.\nWould you like to try again?", "Error", MessageBoxButtons.YesNo);

                            if (question == DialogResult.Yes)
                            {
                                // Decrementing i before continue makes the loop's increment land
                                // on the same device again, so its dialog is shown once more. The
                                // using block still disposes the current dialog.
                                i--;
                                continue;
                            }

                            else
                                return ProcessResult.UnableToAccomplish;
                        }
                    }
                    else
                        return ProcessResult.UnableToAccomplish;
                }
            }
            return returedValue;
        }

        #endregion
    }
}
