using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using CybeNix.Common;
using CybeNix.Devices;
using CybeNix.Diagnostic;
using System.Windows.Forms;

namespace CybeNix.DataStorage
{
	/// <summary>
	/// Reads and writes BRW files of level 0.
	/// </summary>
	public unsafe class BrwFileLevel0 : ISrcMeaFile, IDisposable, IStorageBrwFile
	{
		/// <summary>
		/// Standard extension for a brw file
		/// </summary>
		public const string EXTENSION = ".brw";
		/// <summary>
		/// Standard extension for a brw file (old one)
		/// </summary>
		public const string EXTENSION_OLD = ".nbt";
		public const string FILTER_STRING = "CybeNix files (*.brw)|*.brw";
		private bool bIsOpenForWriting ;    // FALSE iff the file has been opened for reading rather than for writing
		private BrwFileLevel0Handler FileHandler;   // object for handling the physical file
		private BrwFileLevel0Header FileHeader;     // header of the BRW file
		private BrwFileLevel0Footer FileFooter;     // footer of the BRW file

		private long nextFrameToRead;
		/// <summary>
		/// Dictionary containing the positions of the ChCoord
		/// </summary>
		private Dictionary<ChCoord, int> HashPositionsOfChCoords;
		private MeaRecInfo meaRecInfo;
		private int iSignalLevels;
		private double aConvLSB;
		private double aConvOffset;
		private double invertedSignal;
		private bool disposed = false;

		#region Object access locker.
		/// <summary>
		/// Object used to control the access to the class.
		/// </summary>
		private readonly object mFileLocker = new object();
		#endregion

		# region constructor & destructor
		public BrwFileLevel0(string[] fileName)
		{
			lock (mFileLocker)
			{
				double minimumVoltage;
				double maximumVoltage;
				this.FileHeader = FileHandler.InitializeForReading(fileName);

				this.nextFrameToRead = 0;
				// Must follow the header assignment: ReadFooter picks its fields by
				// FileHeader.version. Only the first file's footer is read.
				this.FileFooter = ReadFooter(0);
				// Create hash positions for the channels
				this.HashPositionsOfChCoords = new Dictionary<ChCoord, int>();
				for (int i = 0; i < this.FileHeader.recordedChannelsCoords.Length; i++)
				{
					// A duplicated coordinate keeps the last column index it appears at.
					this.HashPositionsOfChCoords[this.FileHeader.recordedChannelsCoords[i]] = i;
				}
				// The versions differ only in where the range and sign come from. Above 301 both
				// come from the header. 301 takes the range from the header but forces the sign to
				// -1.
				this.iSignalLevels = (int)Math.Pow(2, this.FileHeader.bitDepth);
				if (this.FileHeader.version > 301)
				{
					this.invertedSignal = this.FileHeader.invertedSignal;
					maximumVoltage = this.FileHeader.maximumVoltage;
					minimumVoltage = this.FileHeader.minimumVoltage;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else if (this.FileHeader.version == 301)
				{

					this.invertedSignal = -1;
					maximumVoltage = this.FileHeader.maximumVoltage;
					minimumVoltage = this.FileHeader.minimumVoltage;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else if (this.FileHeader.version == 300)
				{
					this.invertedSignal = -1;
					maximumVoltage = 4125;
					minimumVoltage = -4125;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else
				{
					// Older files store no usable range, so a fixed one is used. With 12 bits this
					// gives LSB = -8250 / 4096 ≈ -2.014 and offset 4125. Sample 0 maps to 4125 and
					// sample 4096 to -4125.
					this.invertedSignal = -1;
					maximumVoltage = 4125;
					minimumVoltage = -4125;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}

				// Create the object containing the information about the recording
				this.meaRecInfo = new MeaRecInfo(DataFileFormat.Brw,
											   fileName,
											   0,
											   new ApsMeaChip(),
											   this.FileHeader.samplingFrequency,
											   this.FileHeader.numberOfRecordedFrames,
											   this.FileHeader.bitDepth,
											   minimumVoltage,
											   maximumVoltage,
											   this.invertedSignal
				);
				this.meaRecInfo.SetRawStream(this.FileHeader.recordedChannelsCoords);
				this.meaRecInfo.MeaChip.Clusters = this.FileFooter.clusters;
			}
		}

		public BrwFileLevel0(string fileName)
		{
			lock (mFileLocker)
			{
				double minimumVoltage;
				double maximumVoltage;
				this.FileHeader = FileHandler.InitializeForReading(new string[] { fileName });

				this.nextFrameToRead = 0;
				this.FileFooter = ReadFooter(0);
				// Create hash positions for the channels
				this.HashPositionsOfChCoords = new Dictionary<ChCoord, int>();
				for (int i = 0; i < this.FileHeader.recordedChannelsCoords.Length; i++)
				{
					this.HashPositionsOfChCoords[this.FileHeader.recordedChannelsCoords[i]] = i;
				}
				this.iSignalLevels = (int)Math.Pow(2, this.FileHeader.bitDepth);
				if (this.FileHeader.version > 301)
				{
					this.invertedSignal = this.FileHeader.invertedSignal;
					maximumVoltage = this.FileHeader.maximumVoltage;
					minimumVoltage = this.FileHeader.minimumVoltage;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else if (this.FileHeader.version == 301)
				{

					this.invertedSignal = -1;
					maximumVoltage = this.FileHeader.maximumVoltage;
					minimumVoltage = this.FileHeader.minimumVoltage;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else if (this.FileHeader.version == 300)
				{
					this.invertedSignal = -1;
					maximumVoltage = 4125;
					minimumVoltage = -4125;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}
				else
				{
					this.invertedSignal = -1;
					maximumVoltage = 4125;
					minimumVoltage = -4125;

					this.aConvLSB = ((this.invertedSignal) * ((maximumVoltage - minimumVoltage) / this.iSignalLevels));
					this.aConvOffset = (this.invertedSignal) * (minimumVoltage);
				}

				// Create the object containing the information about the recording

				this.meaRecInfo = new MeaRecInfo(DataFileFormat.Brw,
											   new string[] { fileName },
											   0,
											   new ApsMeaChip(),
											   this.FileHeader.samplingFrequency,
											   this.FileHeader.numberOfRecordedFrames,
											   this.FileHeader.bitDepth,
											   minimumVoltage,
											   maximumVoltage,
											   this.invertedSignal
				);
				this.meaRecInfo.SetRawStream(this.FileHeader.recordedChannelsCoords);

				this.meaRecInfo.MeaChip.Clusters = this.FileFooter.clusters;
			}
		}

		/// <summary>
		/// Create and initialize a new output brw-file for level 0.
		/// </summary>
		/// <param name="fileName">Name of the file to write the data to.</param>
		/// <param name="_meaRecInfo">Recording settings of the device.</param>
		/// <param name="experimentNotes">Notes on the experiment.</param>
		public BrwFileLevel0(string fileName, MeaRecInfo _meaRecInfo, ExpNotes experimentNotes)
		{
			lock (mFileLocker)
			{
				try
				{
					FileHandler.InitializeForWriting(fileName);

					FileHandler.FileStream = new FileStream(FileHandler.FileNames[0], FileMode.Create, FileAccess.Write, FileShare.Write);
					this.FileHandler.binaryWriter = new BinaryWriter(this.FileHandler.FileStream);
				}
				catch (Exception)
				{
					// The caller learns that the file cannot be written.
					bIsOpenForWriting = false;
					throw;
				}

				//  Too many recording streams and/or devices?
				if (_meaRecInfo.NRecStreams != 1 || !_meaRecInfo.ContainStream(StreamType.Raw))
				{
					throw new ArgumentException("The specified device recording settings cannot be applied for a BRW-file of level 0.");
				}
				this.meaRecInfo = _meaRecInfo;

				//  Fill the BRW file header
				this.FileHeader.version = (short)302;
				this.FileHeader.dataOffset = (long)-1;
				this.FileHeader.footerOffset = (long)-1;
				this.FileHeader.numberOfRecordedFrames = (long)0;
				this.FileHeader.numberOfBitsPerSample = (short)this.meaRecInfo.NBitsPerChSample;
				this.FileHeader.bitDepth = (short)this.meaRecInfo.BitDepth;
				this.FileHeader.samplingFrequency = (int)this.meaRecInfo.SamplingRate;
				this.FileHeader.minimumVoltage = this.meaRecInfo.MinVoltage;
				this.FileHeader.maximumVoltage = this.meaRecInfo.MaxVoltage;

				this.FileHeader.numberOfRows = (short)this.meaRecInfo.MeaChip.LayoutNRows;
				this.FileHeader.numberOfColumns = (short)this.meaRecInfo.MeaChip.LayoutNCols;
				this.FileHeader.numberOfRecordedChannels = this.meaRecInfo.GetNRecChs(StreamType.Raw);
				this.FileHeader.recordedChannelsCoords = this.meaRecInfo.GetRecChs(StreamType.Raw);
				this.FileHeader.channelLabelingConvention = this.meaRecInfo.MeaChip.ChLabelingConvention;

				this.FileHeader.invertedSignal = this.meaRecInfo.InvertedSignal;

				this.HashPositionsOfChCoords = new Dictionary<ChCoord, int>();
				for (int i = 0; i < this.FileHeader.recordedChannelsCoords.Length; i++)
				{
					this.HashPositionsOfChCoords[this.FileHeader.recordedChannelsCoords[i]] = i;
				}

				//  Fill the BRW file footer
				this.FileFooter = new BrwFileLevel0Footer();
				// A new file is marked as part 0 of a multi-source set with an empty label;
				// IsSingleSource therefore reports it as single-source.
				this.FileFooter.IsMultiSource = true;
				this.FileFooter.PartNumber = 0;
				this.FileFooter.SourceLabel = "";
				this.FileFooter.experimentNotes = experimentNotes;
				this.FileFooter.clusters = this.meaRecInfo.MeaChip.Clusters;

				bIsOpenForWriting = true;

				// calculate the AD conversion coefficients
				this.iSignalLevels = (int)Math.Pow(2, this.FileHeader.bitDepth);
				// Unlike the reading constructors, both coefficients are further divided by 400.
				// The header still stores the unscaled minimum and maximum.
				this.aConvLSB = this.FileHeader.invertedSignal * (this.FileHeader.maximumVoltage - this.FileHeader.minimumVoltage) / this.iSignalLevels / 400d;
				this.aConvOffset = ((this.FileHeader.invertedSignal) * this.FileHeader.minimumVoltage / 400d);
			}
		}
		# endregion

		# region file identification
		public static bool IsSingleSource(string fileName)
		{
			if (IOUtilities.GetFileExtension(fileName) == BrwFileLevel0.EXTENSION)
			{
				;
			}
			else if (IOUtilities.GetFileExtension(fileName) == BrwFileLevel0.EXTENSION_OLD)
			{
				;
			}
			else
			{
				throw new ArgumentException("Multiple sources are supported only for BRW files.");
			}
			BrwFileLevel0Header h;
			BrwFileLevel0Footer f;
			GetHeaderFooter(fileName, out h, out f);
			
			// Files before 2.20 have no source block and count as single-source. Otherwise only
			// part 0 of a multi-source set does; a file with the flag clear gives false.
			if (h.version < 220)
			{
				return true;
			}
			if (f.IsMultiSource)
			{
				return f.PartNumber == 0;
			}
			return false;
		}

		private static void GetHeaderFooter(string fileName, out BrwFileLevel0Header h, out BrwFileLevel0Footer f)
		{
			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			BinaryReader fileReader = new BinaryReader(fs);
			h = ReadHeader(fileReader);
			f = new BrwFileLevel0Footer();
			// Files before 2.20 have no source block, so the footer keeps its defaults.
			if (h.version >= 220)
			{
				fs.Position = h.footerOffset;
				ReadFooter(fileReader, ref f);
			}
			fileReader.Close();
			fs.Close();
		}

		public static string[] GetMultiSources(string fileName)
		{
			if (IOUtilities.GetFileExtension(fileName) == EXTENSION)
			{
				;
			}
			else if (IOUtilities.GetFileExtension(fileName) == EXTENSION_OLD)
			{
				;
			}
			else
			{
				throw new ArgumentException("Multiple sources are supported only for BRW files.");
			}
			string experiment;
			ArrayList fileNames = new ArrayList();
			ArrayList partIndices = new ArrayList();
			string fileNameTemp = fileName;
			BrwFileLevel0Header h;
			BrwFileLevel0Footer f;
			GetHeaderFooter(fileNameTemp, out h, out f);
			if (h.version <220)
			{
				throw new ArgumentException("Multiple sources are supported only from BRW-fil version 2.20.");
			}
			experiment = f.SourceLabel;
			fileNames.Add(fileName);
			partIndices.Add(f.PartNumber);
			bool isMultiSources = f.IsMultiSource;
			ArrayList filePartsNotFoundIndices = new ArrayList();
			//loop over the file in the directory to find multi sources
			Regex reg = new Regex("^*\\.part[0-9]+\\.brw$");
			if (reg.IsMatch(fileName))
			{
				// fileName contains ".part[?]."
				string rootName = fileName.Substring(0, fileName.IndexOf(".part") - 1);
				string[] fileNamesInSameDirectory = Directory.GetFiles(IOUtilities.GetParentDirectory(fileName), "*.brw");
				for (int i = 0; i < fileNamesInSameDirectory.Length; i++)
				{
					if (fileNamesInSameDirectory[i].StartsWith(rootName) && reg.IsMatch(fileNamesInSameDirectory[i]) && fileNamesInSameDirectory[i] != fileName)
					{
						GetHeaderFooter(fileNamesInSameDirectory[i], out h, out f);
						// Parts are matched by the label stored in the footer, not only by file
						// name, so a renamed file from another recording is left out, and so is a
						// second file of a part already found.
						if (h.version >= 220 && f.SourceLabel == experiment && !partIndices.Contains(f.PartNumber))		// just to be sure... this avoid user changing name file
						{
							fileNames.Add(fileNamesInSameDirectory[i]);
							partIndices.Add(f.PartNumber);
							if (f.IsMultiSource)
								isMultiSources = true;
						}
					}
				}
				string[] multiSources = new string[fileNames.Count];
				int[] partNumbers = new int[partIndices.Count];
				fileNames.CopyTo(multiSources);
				partIndices.CopyTo(partNumbers);
				// Sorts the file names by their part numbers, keeping each name with its number.
				Array.Sort(partNumbers, multiSources);

				// check if there is a missing file of the source

				if (partNumbers.Length > 1)
				{
					int c, endOfLast = partNumbers[0];
					for (int i = 1; i < partNumbers.Length; i++)
					{
						// number of parts that have not been found between this part and the previous one
						c = partNumbers[i] - endOfLast;
						while (c != 1)
						{
							filePartsNotFoundIndices.Add(endOfLast + 1);
							c--;
						}
						endOfLast = partNumbers[i];
					}
				}
				// Succeeds only if at least one file carries the multi-source flag and no part is
				// missing.
				if (isMultiSources && filePartsNotFoundIndices.Count == 0)
				{
					return multiSources;
				}

				MessageBox.Show("Process can't proceed because some source file is missed!");
				throw new NotSupportedException();
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		internal static BrwFileLevel0Header ReadHeaderFromFile(string fileName)
		{
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader fileReader = new BinaryReader(fs);
                return ReadHeader(fileReader);
            }
		}

		internal static BrwFileLevel0Header ReadHeader(BinaryReader fileReader)
		{
			BrwFileLevel0Header fileHeader = new BrwFileLevel0Header();
			/*
			 *  Header
			 *      Version (2 bytes)
			 *      Data offset (8 bytes)
			 *      Footer offset (8 bytes)
			 *      Number of recorded frames (8 bytes)
			 *      Number of bits of sample (2 bytes)
			 *      Sampling frequency (4 bytes)
			 *      Minimum voltage (8 bytes)
			 *      Maximun voltage (8 bytes)
			 *      Number of rows (2 bytes)
			 *      Number of columns (2 bytes)
			 *      Number of recorded channels (4 bytes)
			 *      List of ChCoords, i.e., list representing the recorded channels (4N bytes)
			 *      Channel Labeling Convention (1 byte)
			 *      Bit depth (2 bytes)
			 *      Inverted signal (8 bytes)
			 */ 

			// Version number of the BRW file format.
			fileHeader.version = fileReader.ReadInt16();
			if (fileHeader.version < 100 || fileHeader.version > 1000)
			{
				throw new AppException();
			}

			if (fileHeader.version >= 200)
			{
				// Offset (in bytes) from the beginning of the file for retrieving the data.
				fileHeader.dataOffset = fileReader.ReadInt64();
				// Offset (in bytes) from the beginning of the file for retrieving the footer.
				fileHeader.footerOffset = fileReader.ReadInt64();
				// Bounds checks reject corrupt headers before their values drive seeks or
				// allocations.
				if (fileHeader.dataOffset < 0 || fileHeader.dataOffset > fileReader.BaseStream.Length)
				{
					throw new AppException();
				}
				// Number of recorded frames.
				fileHeader.numberOfRecordedFrames = fileReader.ReadInt64();
				if (fileHeader.numberOfRecordedFrames < 0)
				{
					throw new AppException();
				}

				// Number of sample bits per channel.
				fileHeader.numberOfBitsPerSample = fileReader.ReadInt16();

				// Recording sampling rate.
				fileHeader.samplingFrequency = fileReader.ReadInt32();

				// Check for valid format size...
				if (fileHeader.numberOfBitsPerSample < 12 ||
					fileHeader.numberOfBitsPerSample > 20 ||
					fileHeader.samplingFrequency < 7000 ||
					fileHeader.samplingFrequency > 500000)
				{
					throw new AppException();
				}

				// From version 3.00 the voltages are stored as doubles, before as floats.
				if (fileHeader.version >= 300)
				{
					// Minimum recording voltage.
					fileHeader.minimumVoltage = fileReader.ReadDouble();
					// Maximun recording voltage.
					fileHeader.maximumVoltage = fileReader.ReadDouble();
				}
				else
				{
					// Minimum recording voltage.
					fileHeader.minimumVoltage = fileReader.ReadSingle();
					// Maximun recording voltage.
					fileHeader.maximumVoltage = fileReader.ReadSingle();
				}

				// Number of MEA device rows.
				fileHeader.numberOfRows = fileReader.ReadInt16();
				// Number of MEA device columns.
				fileHeader.numberOfColumns = fileReader.ReadInt16();
				// Number of recorded analog channels.
				fileHeader.numberOfRecordedChannels = fileReader.ReadInt32();
				// Each channel takes 4 bytes in the header and 2 bytes in the (short) frame stride.
				if (fileHeader.numberOfRecordedChannels < 0 ||
					fileHeader.numberOfRecordedChannels > short.MaxValue / 2 ||
					fileHeader.numberOfRecordedChannels > RemainingBytes(fileReader) / 4)
				{
					throw new AppException();
				}
				// List of pairs (row index, column index ) encoding the recorded analog channels.
				fileHeader.recordedChannelsCoords = new ChCoord[fileHeader.numberOfRecordedChannels];
				for (int i = 0; i < fileHeader.numberOfRecordedChannels; i++)
				{
					fileHeader.recordedChannelsCoords[i] = new ChCoord((int)fileReader.ReadInt16(), (int)fileReader.ReadInt16());
				}

				// Channel labeling convention (0=CCW/USA, 1=CW/REST_OF_WORLD).
				fileHeader.channelLabelingConvention = (ChLabelingConventions)fileReader.ReadByte();
			}

			// Number of sample bits encoding a value.
			if (fileHeader.version >= 210)
			{
				fileHeader.bitDepth = fileReader.ReadInt16();
			}
			else
			{
				// Files before 2.10 store no bit depth; 12 bits is assumed.
				fileHeader.bitDepth = 12; // baseUnitBitDepth (12)
			}


			if (fileHeader.version > 301)
			{
				fileHeader.invertedSignal = fileReader.ReadDouble();
			}

			return fileHeader;
		}
		#endregion

		# region BRW file Footer: reader, writer
		private BrwFileLevel0Footer ReadFooter(int fileIndex)
		{
			BrwFileLevel0Footer fileFooter = new BrwFileLevel0Footer();

			Cluster[] clusters = new Cluster[0];
			fileFooter.clusters = clusters;

			// Opens the given file at dataOffset + data length, which is its footer offset. The
			// stream is closed again before returning.
			FileHandler.SeekFooter(fileIndex);

			if (this.FileHeader.version >= 220)
			{
				ReadFooter(FileHandler.BinaryReader, ref fileFooter);
			}

			// The footer order is source block (2.20+), then the three note strings (2.00+), then
			// clusters (2.10+). UpdateFooter writes WriteFooter, WriteNotes and WriteClusters in
			// the same order.
			if (this.FileHeader.version >= 200)
			{
				//  Read recording name
				fileFooter.experimentNotes["Name"] = ReadString(FileHandler.BinaryReader);

				//  Read recording phase
				fileFooter.experimentNotes["Phase"] = ReadString(FileHandler.BinaryReader);

				//  Read recording notes
				fileFooter.experimentNotes["Comments"] = ReadString(FileHandler.BinaryReader);
			}

			if (this.FileHeader.version >= 210)
			{
				ReadClusters(FileHandler.BinaryReader, fileFooter);
			}

			// Close the file and return the filled footer.
			FileHandler.CloseStream();
			return fileFooter;
		}

		private static void ReadFooter(BinaryReader file, ref BrwFileLevel0Footer footer)
		{
			// Multi-source flag.
			footer.IsMultiSource = file.ReadBoolean();

			// Length of the source label.
			int length = file.ReadInt32();
			// The length prefix counts characters, not bytes. Reader and writer both use the
			// BinaryReader/BinaryWriter default UTF-8 encoding, so non-ASCII text takes more bytes
			// than its length.
			if (length < 0 || length > RemainingBytes(file))
			{
				throw new AppException();
			}
			// Source label itself.
			char[] buffer = file.ReadChars(length);
			footer.SourceLabel = new string(buffer);
			// Part number of this file.
            footer.PartNumber = file.ReadInt32();
		}

		/// <summary>
		/// Number of bytes left between the current position and the end of the stream.
		/// </summary>
		private static long RemainingBytes(BinaryReader reader)
		{
			return reader.BaseStream.Length - reader.BaseStream.Position;
		}

		/// <summary>
		/// Read the string out of a buffer
		/// </summary>
		/// <param name="reader">Reader of the file.</param>
		/// <returns></returns>
		private string ReadString(BinaryReader reader)
		{
			string stringTemp;

			lock (mFileLocker)
			{
				// Length of the text.
				int length = reader.ReadInt32();
				if (length < 0 || length > RemainingBytes(reader))
				{
					throw new AppException();
				}

				// Content of the text.
				char[] buffer = reader.ReadChars(length);
				stringTemp = new string(buffer);
			}
			return stringTemp;
		}

		/// <summary>
		/// Read the clusters names and colors
		/// </summary>
		/// <param name="reader">FileHandler.BinaryReader</param>
		private void ReadClusters(BinaryReader reader, BrwFileLevel0Footer tempFooter)
		{
			lock (mFileLocker)
			{
				// Number of clusters.
				int numberOfClusters = reader.ReadInt32();
				// Each cluster takes at least 12 bytes (name length, color, number of channels).
				if (numberOfClusters < 0 || numberOfClusters > RemainingBytes(reader) / 12)
				{
					throw new AppException();
				}
				tempFooter.clusters = new Cluster[numberOfClusters];
				for (int i = 0; i < numberOfClusters; i++)
				{
					tempFooter.clusters[i] = new Cluster();
					// Cluster name.
					tempFooter.clusters[i].Name = ReadString(reader);

					// Color encoded by four bytes (B, G, R, A).
					byte A, R, G, B;
					// The byte order B, G, R, A must match WriteClusters.
					B = reader.ReadByte();
					G = reader.ReadByte();
					R = reader.ReadByte();
					A = reader.ReadByte();
					tempFooter.clusters[i].Color = System.Drawing.Color.FromArgb((int)A, (int)R, (int)G, (int)B);

					// Number of digital channels.
					int numberOfChannels = reader.ReadInt32();
					if (numberOfChannels < 0 || numberOfChannels > RemainingBytes(reader) / 4)
					{
						throw new AppException();
					}

					// Digital channels.
					tempFooter.clusters[i].Chs = new ChCoord[numberOfChannels];
					for (int j = 0; j < numberOfChannels; j++)
					{
						tempFooter.clusters[i].Chs[j] = new ChCoord((int)reader.ReadInt16(), (int)reader.ReadInt16());
					}
				}
			}
		}

		public void WriteData(byte* sampleData, long numberOfFrames)
		{
			lock (mFileLocker)
			{
				try
				{
					int totalBytes = (int)(FileHeader.recordedChannelsCoords.Length * numberOfFrames * 2);
					int toBeInvoked = 16777216; //16 MB

					int numInvokes = (totalBytes / toBeInvoked);

					if (FileHandler.binaryWriter != null)
					{
						for (int i = 0; i < numInvokes; i++)
						{
							FileHandler.fileAccessNative.Write(sampleData, (i * toBeInvoked), toBeInvoked);
						}
						// Then the bytes left after the whole 16 MB slices.
						if (totalBytes > numInvokes * toBeInvoked)
							FileHandler.fileAccessNative.Write(sampleData, numInvokes * toBeInvoked, totalBytes - numInvokes * toBeInvoked);

						this.FileHeader.numberOfRecordedFrames += numberOfFrames;
					}
				}
				catch (Exception e)
				{
					AppMessagesManager.Instance.AddException(e);
				}
			}
		}

		/// <summary>
		/// Completes the data header infos and closes the data file.
		/// </summary>
		private void WriteHeaderCompletion()
		{
			/*
			 *  Header fields rewritten after the version (2 bytes):
			 *      Data offset (8 bytes) - Footer offset (8 bytes) - Number of recorded frames (8 bytes)  
			 */

			lock (mFileLocker)
			{
				// Footer Offset depends on NumberOfRecordedFrames
				this.FileHeader.footerOffset = this.FileHeader.dataOffset + (this.FileHeader.numberOfRecordedFrames * this.FileHeader.numberOfRecordedChannels * this.FileHeader.numberOfBitsPerSample / 8);

				try
				{
					if (FileHandler.binaryWriter != null)
					{
						// Skips the 2-byte version and overwrites the three 8-byte fields that
						// InitWriting wrote as placeholders.
						FileHandler.binaryWriter.Seek(2, SeekOrigin.Begin);
						FileHandler.binaryWriter.Write(this.FileHeader.dataOffset);
						FileHandler.binaryWriter.Write(this.FileHeader.footerOffset);
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfRecordedFrames);

						// Close the output file.
						FileHandler.binaryWriter.Close();
					}

					// Close the file io system.
					FileHandler.FileStream.Close();
				}
				catch (Exception e)
				{
					AppMessagesManager.Instance.AddException(e);
				}
			}
		}

		private void WriteNotes(BinaryWriter fileWriter)
		{
			for (int i = 0; i < this.FileFooter.experimentNotes.Count; i++)
			{
				// Writes every note value in index order; only the values are stored, not their
				// keys.
				WriteString(fileWriter, this.FileFooter.experimentNotes[i].Item2);
			}
		}

		private void WriteString(BinaryWriter fileWriter, string str)
		{
			lock (mFileLocker)
			{
				fileWriter.Write(str.Length);
				fileWriter.Write(str.ToCharArray());
			}
		}

		private void WriteClusters(BinaryWriter fileWriter)
		{
			lock (mFileLocker)
			{
				// Number of clusters.
				int numberOfClusters = this.FileFooter.clusters.Length;
				fileWriter.Write(numberOfClusters);

				for (int i = 0; i < numberOfClusters; i++)
				{
					//  scrivo il nome del cluster
					WriteString(fileWriter, this.FileFooter.clusters[i].Name);

					//  scrivo il colore del cluster    
					// Color encoded by four bytes (B, G, R, A).
					Color c = this.FileFooter.clusters[i].Color;
					fileWriter.Write(c.B);
					fileWriter.Write(c.G);
					fileWriter.Write(c.R);
					fileWriter.Write(c.A);

					// Number of digital channels.
					int numberOfChannels = this.FileFooter.clusters[i].Chs.Length;
					fileWriter.Write(numberOfChannels);

					// Digital channels.
					for (int j = 0; j < numberOfChannels; j++)
					{
						fileWriter.Write((Int16)this.FileFooter.clusters[i].Chs[j].Row);
						fileWriter.Write((Int16)this.FileFooter.clusters[i].Chs[j].Col);
					}
				}
			}
		}

		private void WriteFooter(BinaryWriter fileWriter)
		{
			bool isMultiSource = this.FileFooter.IsMultiSource;
			fileWriter.Write(isMultiSource);
			WriteString(fileWriter, this.FileFooter.SourceLabel);
			fileWriter.Write(this.FileFooter.PartNumber);
		}
		/// <summary>
		/// Generate the footer data from scratch and clears file contens.
		/// </summary>
		private void UpdateFooter()
		{
			lock (mFileLocker)
			{
				try
				{
					// Always rewrites the first file named by the handler.
					FileHandler.FileStream = new FileStream(FileHandler.FileNames[0], FileMode.OpenOrCreate);
					FileHandler.binaryWriter = new BinaryWriter(FileHandler.FileStream);


					if (FileHandler.binaryWriter != null)
					{
						//  write footer
						int length = (int)(FileHandler.binaryWriter.BaseStream.Length - this.FileHeader.footerOffset);
						FileHandler.binaryWriter.Seek(-length, SeekOrigin.End);
						WriteFooter(FileHandler.binaryWriter);

						//  write experiment notes
						WriteNotes(FileHandler.binaryWriter);

						//  write clusters
						WriteClusters(FileHandler.binaryWriter);

						//  clear the remaining part of the file
						long lastPart = FileHandler.binaryWriter.BaseStream.Length - FileHandler.binaryWriter.BaseStream.Position;

						for (int i = 0; i < lastPart; i++)
						{
							FileHandler.binaryWriter.Write((byte)0);
						}

						// Close the output file.
						FileHandler.binaryWriter.Close();
					}

					// Close the file io system.
					FileHandler.FileStream.Close();
				}
				catch (Exception e)
				{
					AppMessagesManager.Instance.AddException(e);
				}
			}
		}
		#endregion

		# region update: notes, cluster(s).
		/// <summary>
		/// Saves the notes in the file if its version supports them.
		/// </summary>
		public void SaveExperimentNotes()
		{
			lock (mFileLocker)
			{
				if (this.FileHeader.version >= 200)
				{
					UpdateFooter();
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("BRW file format v." + this.FileHeader.version + " doesn't support this feature");
				}
			}
		}
		#endregion

		# region ISrcMeaFileGet interface
		public bool IsMultiStreamSupported
		{
			get
			{
				return false;
			}
		}

		public bool IsMultiDeviceSupported
		{
			get
			{
				return false;
			}
		}

		public bool IsMultiFileSupported
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region ISrcMeaFileSet interface
		public void InitWriting()
		{
			lock (mFileLocker)
			{
				try
				{
					if (FileHandler.binaryWriter != null)
					{
						this.FileHeader.dataOffset = 0;

						// The field order must match ReadHeader for version 302, which includes
						// the trailing inverted-signal double read only for versions above 301.
						FileHandler.binaryWriter.Write(this.FileHeader.version);
						this.FileHeader.dataOffset += 2;
						FileHandler.binaryWriter.Write(this.FileHeader.dataOffset);
						this.FileHeader.dataOffset += 8;
						FileHandler.binaryWriter.Write(this.FileHeader.footerOffset);
						this.FileHeader.dataOffset += 8;
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfRecordedFrames);
						this.FileHeader.dataOffset += 8;
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfBitsPerSample);
						this.FileHeader.dataOffset += 2;
						FileHandler.binaryWriter.Write(this.FileHeader.samplingFrequency);
						this.FileHeader.dataOffset += 4;
						FileHandler.binaryWriter.Write(this.FileHeader.minimumVoltage);
						this.FileHeader.dataOffset += 8;
						FileHandler.binaryWriter.Write(this.FileHeader.maximumVoltage);
						this.FileHeader.dataOffset += 8;
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfRows);
						this.FileHeader.dataOffset += 2;
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfColumns);
						this.FileHeader.dataOffset += 2;
						FileHandler.binaryWriter.Write(this.FileHeader.numberOfRecordedChannels);
						this.FileHeader.dataOffset += 4;

						// List of pairs (row index, column index ) encoding the recorded analog channels.
						for (int i = 0; i < this.FileHeader.recordedChannelsCoords.Length; i++)
						{
							FileHandler.binaryWriter.Write((Int16)this.FileHeader.recordedChannelsCoords[i].Row);
							FileHandler.binaryWriter.Write((Int16)this.FileHeader.recordedChannelsCoords[i].Col);
							this.FileHeader.dataOffset += 4;
						}

						// Channel labeling convention (0=CCW/USA, 1=CW/REST_OF_WORLD).
						FileHandler.binaryWriter.Write((byte)this.FileHeader.channelLabelingConvention);
						this.FileHeader.dataOffset += 1;

						FileHandler.binaryWriter.Write(this.FileHeader.bitDepth);
						this.FileHeader.dataOffset += 2;

						FileHandler.binaryWriter.Write(this.FileHeader.invertedSignal);
						this.FileHeader.dataOffset += 8;
					}
				}
				catch (Exception e)
				{
					AppMessagesManager.Instance.AddException(e);
				}
			}
		}

		public void WriteRawData(int meaDevNo, byte[] data, long nFrames)
		{
			lock (mFileLocker)
			{
				try
				{
					int toBeInvoked = 16777216; //16 MB
					// Writes in 16 MB slices and then the rest. For example, 41,943,040 bytes give
					// two full slices and 8,388,608 bytes left over.
					int numInvokes = (int)Math.Floor((data.Length / (double)toBeInvoked));
					int resto = data.Length - toBeInvoked * numInvokes;

					if (FileHandler.binaryWriter != null)
					{
						int i = 0;

						for (; i < numInvokes; i++)
						{
							FileHandler.binaryWriter.Write(data, i * toBeInvoked, toBeInvoked);
						}
						if (resto > 0)
						{
							FileHandler.binaryWriter.Write(data, i * toBeInvoked, resto);
						}

						// nFrames must describe the bytes in data, since the frame count later
						// fixes the footer offset.
						this.FileHeader.numberOfRecordedFrames += nFrames;
					}
				}
				catch (Exception e)
				{
					AppMessagesManager.Instance.AddException(e);
				}
			}
		}

		/// <summary>
		/// NOT Supported method.
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		public void WriteDiscontinuousData(int meaDevNo, long fromFrame, long toFrame, ushort[] chTags, List<long>[] chSpikeTS)
		{
			throw new InvalidOperationException("The BRW-file Level 0 version does not support the writing of this type of stream.");
		}
		/// <summary>
		/// NOT Supported method.
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		public void WriteDiscontinuousData(int meaDevNo, long fromFrame, long toFrame, ushort[] chTags, SparseRangeArray<short>[] chRawRangeVals)
		{
			throw new InvalidOperationException("The BRW-file Level 0 version does not support the writing of this type of stream.");
		}
		/// <summary>
		/// NOT Supported method.
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		public void SetDiscontinuousDataSettings(long maxNFramesLumpCanRepresent)
		{
			throw new InvalidOperationException("The BRW-file Level 0 version does not support the writing of this type of stream.");
		}
		/// <summary>
		/// Stores the experiment notes; only data not belonging to a specific device or stream is accepted.
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		public void StoreAdditionalInformation(object info, short deviceOwnerNumber, StreamType streamType)
		{
			// -1 for the device and the stream means data not tied to any device or stream.
			// Anything other than ExpNotes is accepted and ignored.
			if (deviceOwnerNumber != -1)
			{
				throw new InvalidOperationException("The BRW-file Level 0 version does not support the writing of data belonging to multiple devices and/or streams.");
			}
			if (streamType != (StreamType)(-1))
			{
				throw new InvalidOperationException("The BRW-file Level 0 version does not support the writing of data belonging to multiple devices and/or streams.");
			}

			if (info is ExpNotes)
			{
				lock (mFileLocker)
				{
					this.FileFooter.experimentNotes = (ExpNotes)info;
				}
			}
		}

		public void FinishWriting()
		{
			lock (mFileLocker)
			{
				if (bIsOpenForWriting)
				{
					// WriteHeaderCompletion must run first. UpdateFooter seeks using the
					// footerOffset computed there, and reopens the file that WriteHeaderCompletion
					// closed.
					WriteHeaderCompletion();
					UpdateFooter();
					bIsOpenForWriting = false;
				}
			}
		}
		#endregion

		#region ISrcMeaFileGetting interface

		public short NStreams
		{
			get { return 1; }
		}
		public StreamType[] StreamTypes
		{
			get { return new StreamType[] { StreamType.Raw }; }
		}

		public short NMeaDevices
		{
			get { return 1; }
		}

		public int[] MeaDeviceNumbers
		{
			get { return new int[] { 0 }; }
		}

		public DataFileFormat DataFileFormat
		{
			get { return DataFileFormat.Brw; }
		}

		public string[] DataFilePaths
		{
			get
			{
				lock (mFileLocker)
				{
					return this.FileHandler.FileNames;
				}
			}
		}

		public void Close()
		{
			FileHandler.CloseStream();
		}

		public bool ExistDeviceNumber(int meaDevNo)
		{
			return meaDevNo == 0;
		}

		public bool ExistStream(int meaDevNo, StreamType streamType)
		{
			return meaDevNo == 0 && streamType == StreamType.Raw;
		}

		public bool ExistRawStream(int meaDevNo)
		{
			return meaDevNo == 0;
		}

		public bool ExistSpikeStream(int meaDevNo)
		{
			return false;
		}

		public short GetNStreams(int meaDevNo)
		{
			return 1;
		}

		public StreamType GetRawStreamType(int meaDevNo)
		{
			return StreamType.Raw;
		}

		public StreamType GetSpikeStreamType(int meaDevNo)
		{
			return (StreamType)(-1);
		}

		public StreamType[] GetStreamTypes(int meaDevNo)
		{
			return new StreamType[] { StreamType.Raw };
		}

		public MeaRecInfo GetMeaRecInfo(int meaDevNo)
		{
			return this.meaRecInfo;
		}

		public int GetNBytesPerChSample(int meaDevNo)
		{
			lock (mFileLocker)
			{
				return (short)(this.FileHeader.numberOfBitsPerSample / 8);
			}
		}

		public int GetBitDepth(int meaDevNo)
		{
			lock (mFileLocker)
			{
				return this.FileHeader.bitDepth;
			}
		}

		public string GetDeviceName(int meaDevNo)
		{
			// No info about the device's name is stored in the BRW file.
			return "Dev0";
		}

		public bool[][] GetMeaDeviceLayout(int meaDevNo)
		{
			return this.meaRecInfo.MeaChip.Layout;
		}

		public int GetMeaDeviceLayoutNRows(int meaDevNo)
		{
			return this.meaRecInfo.MeaChip.LayoutNRows;
		}

		public int GetMeaDeviceLayoutNColumns(int meaDevNo)
		{
			return this.meaRecInfo.MeaChip.LayoutNCols;
		}

		public ChLabelingConventions GetChLabelingConvention(int meaDevNo)
		{
			return this.meaRecInfo.MeaChip.ChLabelingConvention;
		}

		public int GetNRecChs(int meaDevNo, StreamType streamType)
		{
			lock (mFileLocker)
			{
				return this.FileHeader.recordedChannelsCoords.Length;
			}
		}

		public ChCoord[] GetRecChs(int meaDevNo, StreamType streamType)
		{
			lock (mFileLocker)
			{
				return this.FileHeader.recordedChannelsCoords;
			}
		}

		public int GetChIndex(int meaDevNo, StreamType streamType, ChCoord chCoord)
		{
			lock (mFileLocker)
			{
				// Unknown coordinates give -1 instead of throwing.
				return (HashPositionsOfChCoords.ContainsKey(chCoord) ? HashPositionsOfChCoords[chCoord] : (-1));
			}
		}

		public long GetRecNFrames(int meaDevNo)
		{
			lock (mFileLocker)
			{
				return this.FileHeader.numberOfRecordedFrames;
			}
		}

		public double GetSamplingRate(int meaDevNo)
		{
			lock (mFileLocker)
			{
				return this.FileHeader.samplingFrequency;
			}
		}

		public double GetRecDuration(int meaDevNo)
		{
			lock (mFileLocker)
			{
				// Duration is measured from first to last sample, so 10,000 frames at 10,000 Hz
				// give 999.9 ms.
				float ms = 1000f * (GetRecNFrames(meaDevNo) - 1) / this.FileHeader.samplingFrequency;

				return ms;
			}
		}

		public ExpNotes ExpNotes
		{
			get
			{
				lock (mFileLocker)
				{
					return this.FileFooter.experimentNotes;
				}
			}
		}

		public long GetDiscontinuousStreamCharacteristicPeriod(int meaDevNo, StreamType streamType)
		{
			throw new NotSupportedException();
		}


		public double[][] GetRawAnalogData(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames)
		{
			try
			{
				lock (mFileLocker)
				{
					long nRetFrames = nFrames;

					// Requests past the end are clipped to the recorded frames. If nothing
					// remains, an empty outer array is returned, not one array per channel.
					if (nFramesOffset + nRetFrames > this.FileHeader.numberOfRecordedFrames)
					{
						nRetFrames = this.FileHeader.numberOfRecordedFrames - nFramesOffset; //remain = ?
						if (nRetFrames <= 0) 
							return new double[0][];
					}

					// Bytes per frame, 2 per channel. It fits in a short only because ReadHeader
					// rejects more than short.MaxValue / 2 (16383) channels.
					short nBytesPerChSample = (short)(2 * this.FileHeader.recordedChannelsCoords.Length);			      // file stride
					short nMEA_Chs = (short)this.FileHeader.recordedChannelsCoords.Length;

					double[][] ret = new double[chCoords.Length][];
					for (int j = 0; j < chCoords.Length; j++)
					{
						ret[j] = new double[nRetFrames];
					}

					long readBytes = nBytesPerChSample * nRetFrames;    //  bytes da leggere
					int toBeInvoked = 16777216; //16 MB                  //  massimo della memoria RAM in Bytes 
					// Rounded down to whole frames so no frame is split across two reads. With
					// 1000 channels the stride is 2000 bytes, giving 8388 frames or 16,776,000
					// bytes per read. With 4096 channels it is exactly 2048 frames.
					int chunkBytes = toBeInvoked / nBytesPerChSample * nBytesPerChSample; // read block made of whole frames

					long reminder;
					int reminder2;

					// numInvokes = # of times that max Mbs of RAM are invoked. reminder = # of bytes left after these times.  
					int numInvokes = (int)Math.DivRem(readBytes, chunkBytes, out reminder);
					reminder2 = (int)reminder;

					int frameCount = chunkBytes / nBytesPerChSample; //# of frames read with each invokation
					// hashtable to quickly jump to the right column
					int[] positionsChCoords = new int[0];

					if (chCoords.Length != this.FileHeader.recordedChannelsCoords.Length || chCoords.Length == 1)
					{
						positionsChCoords = FillPositionsChCoord(chCoords);
					}

					this.FileHandler.SeekData(nFramesOffset * nBytesPerChSample);

					byte[] buffer;
					for (int j = 0; j < numInvokes; j++)
					{
						buffer = this.FileHandler.ReadBytesStream(chunkBytes);

						fixed (byte* bufferPtr = buffer)
						{
							short* readBuffer = (short*)bufferPtr;
							int frameTempCount = j * frameCount;
							GetRawAnalogDataOfDevice(readBuffer, ret, frameTempCount, frameCount, nMEA_Chs, chCoords, positionsChCoords);
						}
					}
					int frameTempCount2 = numInvokes * frameCount;
					frameCount = reminder2 / nBytesPerChSample;
					// The remainder is read even when it is zero bytes, and the stream is closed
					// here.
					buffer = this.FileHandler.ReadBytesStream(reminder2);
					this.FileHandler.CloseStream();

					fixed (byte* bufferPtr = buffer)
					{
						short* readBuffer = (short*)bufferPtr;
						GetRawAnalogDataOfDevice(readBuffer, ret, frameTempCount2, frameCount, nMEA_Chs, chCoords, positionsChCoords);
					}

					this.nextFrameToRead = nFramesOffset + nRetFrames;

					return ret;
				}
			}
			catch (Exception e)
			{
				AppMessagesManager.Instance.AddException(e);
				throw;
			}
		}

		public short[][] GetRawDigitalData(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames)
		{
			try
			{
				lock (mFileLocker)
				{
					long nRetFrames = nFrames;

					if (nFramesOffset + nRetFrames > this.FileHeader.numberOfRecordedFrames)
					{
						nRetFrames = this.FileHeader.numberOfRecordedFrames - nFramesOffset; //remain = ?
						if (nRetFrames <= 0)
							return new short[0][];
					}

					short nBytesPerChSample = (short)(2 * this.FileHeader.recordedChannelsCoords.Length);			      // file stride
					short nMEA_Chs = (short)this.FileHeader.recordedChannelsCoords.Length;

					short[][] ret = new short[chCoords.Length][];
					for (int j = 0; j < chCoords.Length; j++)
					{
						ret[j] = new short[nRetFrames];
					}

					long readBytes = nBytesPerChSample * nRetFrames;    //  bytes da leggere
					int toBeInvoked = 16777216; //16 MB                  //  massimo della memoria RAM in Bytes 
					int chunkBytes = toBeInvoked / nBytesPerChSample * nBytesPerChSample; // read block made of whole frames

					long reminder;
					int reminder2;

					// numInvokes = # of times that max Mbs of RAM are invoked. reminder = # of bytes left after these times.  
					int numInvokes = (int)Math.DivRem(readBytes, chunkBytes, out reminder);
					reminder2 = (int)reminder;

					int frameCount = chunkBytes / nBytesPerChSample; //# of frames read with each invokation
					// hashtable to quickly jump to the right column
					int[] positionsChCoords = new int[0];

					if (chCoords.Length != this.FileHeader.recordedChannelsCoords.Length || chCoords.Length == 1)
					{
						positionsChCoords = FillPositionsChCoord(chCoords);
					}

					this.FileHandler.SeekData(nFramesOffset * nBytesPerChSample);

					byte[] buffer;
					for (int j = 0; j < numInvokes; j++)
					{
						buffer = this.FileHandler.ReadBytesStream(chunkBytes);
						fixed (byte* bufferPtr = buffer)
						{
							short* readBuffer = (short*)bufferPtr;
							int frameTempCount = j * frameCount;

							GetRawDigitalDataOfDevice(readBuffer, ret, frameTempCount, frameCount, nMEA_Chs, chCoords, positionsChCoords);
						}
					}
					int frameTempCount2 = numInvokes * frameCount;
					frameCount = reminder2 / nBytesPerChSample;
					buffer = this.FileHandler.ReadBytesStream(reminder2);

					this.FileHandler.CloseStream();

					fixed (byte* bufferPtr = buffer)
					{
						short* readBuffer = (short*)bufferPtr;
						GetRawDigitalDataOfDevice(readBuffer, ret, frameTempCount2, frameCount, nMEA_Chs, chCoords, positionsChCoords);
					}
					this.nextFrameToRead = nFramesOffset + nRetFrames;

					return ret;
				}
			}
			catch (Exception e)
			{
				AppMessagesManager.Instance.AddException(e);
				throw;
			}
		}

		public byte[] GetRawDigitalDataBytes(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames)
		{
			lock (mFileLocker)
			{
				long nRetFrames = nFrames;

				if (nFramesOffset + nRetFrames > this.FileHeader.numberOfRecordedFrames)
				{
					nRetFrames = this.FileHeader.numberOfRecordedFrames - nFramesOffset; //remain = ?
					if (nRetFrames <= 0)
						return new byte[0];
				}

				short nBytesPerSample = 2;
				short nBytesPerChSample = (short)(nBytesPerSample * (short)this.FileHeader.recordedChannelsCoords.Length);			      // file stride
				short nMEA_Chs = (short)this.FileHeader.recordedChannelsCoords.Length;
				this.FileHandler.SeekData(nFramesOffset * nBytesPerChSample);

				// Both branches return samples exactly as stored, without the 4095 flip used by
				// GetRawDigitalData. All channels come back as the raw interleaved frame bytes.
				if (chCoords.Length == this.FileHeader.recordedChannelsCoords.Length)
				{
					// ReadBytesStream takes an int count, so larger requests are rejected.
					if (nRetFrames * nBytesPerChSample > int.MaxValue)
						throw new ArgumentException("Too much data has been requested.");
					byte[] returnBuffer = this.FileHandler.ReadBytesStream((int)(nRetFrames * nBytesPerChSample));
					return returnBuffer;
				}

				// Frame-major layout: each frame holds the requested channels in chCoords order, 2
				// bytes each.
				byte[] ret = new byte[nRetFrames * chCoords.Length * nBytesPerSample];

				long readBytes = nBytesPerChSample * nRetFrames;    //  bytes da leggere
				int toBeInvoked = 16777216; //16 MB                  //  massimo della memoria RAM in Bytes 
				int chunkBytes = toBeInvoked / nBytesPerChSample * nBytesPerChSample; // read block made of whole frames

				// numInvokes = # of times that max Mbs of RAM are invoked.  
				// reminder2 = # of bytes left after these times.  
				long reminder;
				int reminder2;
				int numInvokes = (int)Math.DivRem(readBytes, chunkBytes, out reminder);
				reminder2 = (int)reminder;							// reminder used below...
				int frameCount = chunkBytes / nBytesPerChSample; //number of frames readed with each invokation

				// hashtable (positionsChCoords) to quickly jump to the right column
				int[] positionsChCoords = FillPositionsChCoord(chCoords);

				fixed (byte* ptrRet = ret)
				{
					short* ptrRetShorts = (short*)ptrRet;

					byte[] buffer;
					for (int j = 0; j < numInvokes; j++)
					{
						buffer = this.FileHandler.ReadBytesStream(chunkBytes);

						fixed (byte* ptrBuff = buffer)
						{
							short* readBuffer = (short*)ptrBuff;

							// Offset in shorts, not frames: frames already done × requested
							// channels.
							int framePos = j * frameCount * chCoords.Length;

							GetRawDigitalDataOfDeviceBuffered(readBuffer, ptrRetShorts, framePos, frameCount, nMEA_Chs, chCoords, positionsChCoords);
						}
					}
					int frameReaded = numInvokes * frameCount * chCoords.Length;

					frameCount = reminder2 / nBytesPerChSample;
					buffer = this.FileHandler.ReadBytesStream(reminder2);
					this.FileHandler.CloseStream();

					fixed (byte* ptrBuff = buffer)
					{
						short* readBuffer = (short*)ptrBuff;
						GetRawDigitalDataOfDeviceBuffered(readBuffer, ptrRetShorts, frameReaded, frameCount, nMEA_Chs, chCoords, positionsChCoords);
					}

				}
				this.nextFrameToRead = nFramesOffset + nRetFrames;
				return ret;
			}
		}

		/// <summary>
		/// Use it with caution and free the pointers afterwards..
		/// 
		/// </summary>
		/// <param name="meaDevNo"></param>
		/// <param name="chCoords"></param>
		/// <param name="nFramesOffset"></param>
		/// <param name="nFrames"></param>
		/// <param name="nReturnedFrames"></param>
		/// <returns> 
		/// It is responsibility of the caller to free the returned short pointer.
		/// </returns>
		public short** GetRawDigitalDataPointer(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames, out long nReturnedFrames)
		{
			try
			{
				lock (mFileLocker)
				{
					nReturnedFrames = nFrames;
					if (nFramesOffset + nReturnedFrames > this.FileHeader.numberOfRecordedFrames)
					{
						nReturnedFrames = this.FileHeader.numberOfRecordedFrames - nFramesOffset; //remain = ?
						if (nReturnedFrames <= 0) 
							return (short**)(IntPtr.Zero.ToPointer());
					}

					short nBytesPerChSample = (short)(2 * this.FileHeader.recordedChannelsCoords.Length);			      // file stride
					short nMEA_Chs = (short)this.FileHeader.recordedChannelsCoords.Length;

					// Every buffer comes from Marshal.AllocHGlobal. The caller must release each
					// of the chCoords.Length channel buffers and then the array with
					// Marshal.FreeHGlobal.
					short** ret = (short**)System.Runtime.InteropServices.Marshal.AllocHGlobal(chCoords.Length * sizeof(short*)).ToPointer();

					for (int j = 0; j < chCoords.Length; j++)
					{
						ret[j] = (short*)System.Runtime.InteropServices.Marshal.AllocHGlobal((int)nReturnedFrames * 2).ToPointer();
					}

					long readBytes = nBytesPerChSample * nReturnedFrames;    //  bytes da leggere
					int toBeInvoked = 16777216; //16 MB                  //  massimo della memoria RAM in Bytes 
					int chunkBytes = toBeInvoked / nBytesPerChSample * nBytesPerChSample; // read block made of whole frames

					long reminder;
					int reminder2;

					// numInvokes = # of times that max Mbs of RAM are invoked. reminder = # of bytes left after these times.  
					int numInvokes = (int)Math.DivRem(readBytes, chunkBytes, out reminder);
					reminder2 = (int)reminder;

					int frameCount = chunkBytes / nBytesPerChSample; //# of frames read with each invokation
					// hashtable to quickly jump to the right column

					int[] positionsChCoords = new int[0];

					if (chCoords.Length != this.FileHeader.recordedChannelsCoords.Length || chCoords.Length == 1)
					{
						int pos = 0;
						positionsChCoords = new int[chCoords.Length];

						for (int i = 0; i < chCoords.Length; i++)
						{
							positionsChCoords[i] = this.HashPositionsOfChCoords[chCoords[i]] - pos;
							pos = this.HashPositionsOfChCoords[chCoords[i]];
						}
					}

					this.FileHandler.SeekData(nFramesOffset * nBytesPerChSample);

					byte[] buffer;
					for (int j = 0; j < numInvokes; j++)
					{
						buffer = this.FileHandler.ReadBytesStream(chunkBytes);

						fixed (byte* bufferPtr = buffer)
						{
							short* readBuffer = (short*)bufferPtr;

							int frameTempCount = j * frameCount;

							dataAsPointer(readBuffer, ret, frameTempCount, frameCount, nMEA_Chs, chCoords, positionsChCoords);

						}
					}
					int frameTempCount2 = numInvokes * frameCount;
					frameCount = reminder2 / nBytesPerChSample;
					buffer = this.FileHandler.ReadBytesStream(reminder2);
					this.FileHandler.CloseStream();

					fixed (byte* bufferPtr = buffer)
					{
						short* readBuffer = (short*)bufferPtr;
						dataAsPointer(readBuffer, ret, frameTempCount2, frameCount, nMEA_Chs, chCoords, positionsChCoords);
					}
					this.nextFrameToRead = nFramesOffset + nReturnedFrames;

					return ret;

				}

			}
			catch (Exception e)
			{
				AppMessagesManager.Instance.AddException(e);
				throw;
			}
		}

		public int[] GetNDetectedSpikes(int meaDevNo, ChCoord[] chCoords)
		{
			throw new NotSupportedException();
		}

		public long[][] GetSpikes(int meaDevNo, ChCoord[] chCoords, long fromFrameInclusive, long toFrameExclusive)
		{
			throw new NotSupportedException();
		}

		public double DigitalToAnalog(int meaDevNo, short sample)
		{
			// Linear mapping: value = offset + LSB × sample. With the negative LSB of inverted
			// recordings, larger samples give lower voltages.
			return this.aConvOffset + this.aConvLSB * sample;
		}

		#endregion

		#region utilities for structured array packing
		private int[] FillPositionsChCoord(ChCoord[] chCoords)
		{
			int pos = 0;
			int[] positionsChCoords = new int[chCoords.Length];

			// Maps each requested channel to the step from the previous requested channel's column
			// in a frame. The first step is measured from column 0. For example, file columns 3,
			// 7, 5 give steps 3, 4, -2. Negative steps let the caller ask for channels in any
			// order. Every coordinate must be a recorded channel, or the dictionary lookup throws.
			for (int i = 0; i < chCoords.Length; i++)
			{
				positionsChCoords[i] = this.HashPositionsOfChCoords[chCoords[i]] - pos;
				pos = this.HashPositionsOfChCoords[chCoords[i]];
			}
			return positionsChCoords;
		}

		private void GetRawAnalogDataOfDevice(short* buffer, double[][] ret, int firstFrame, int nFrames, short stride, ChCoord[] chCoords, int[] positionsChCoords)
		{
			int nChannels = chCoords.Length;
			if (nChannels == 1)
			{
				short* readBuffer = buffer + positionsChCoords[0];

				for (int j = 0; j < nFrames; j++)
				{
					double[] tempRet = ret[0];
					int transIndex = j + firstFrame;
					double analogValue = DigitalToAnalog(0, *readBuffer);

					tempRet[transIndex] = analogValue;
					readBuffer += stride;
				}
				return;
			}
			// When as many channels are requested as were recorded, samples are copied in file
			// column order, whatever chCoords holds. ret[i] is then file column i, not the channel
			// named by chCoords[i].
			if (chCoords.Length == this.FileHeader.recordedChannelsCoords.Length)
			{
				for (int j = 0; j < nFrames; j++)
				{
					for (int i = 0; i < chCoords.Length; i++)
					{
						double[] tempRet = ret[i];
						int transIndex = j + firstFrame;

						short analogTemp = *buffer;
						{
							double analogValue = DigitalToAnalog(0, analogTemp);
							tempRet[transIndex] = analogValue;
						}
						buffer++;
					}
				}
				return;
			}
			short* readBuffer2 = buffer;
			for (int j = 0; j < nFrames; j++)
			{
				buffer = readBuffer2 + stride * j;

				for (int i = 0; i < chCoords.Length; i++)
				{
					// Steps are relative, so the pointer must restart at the frame's first column
					// on every frame before the steps are added.
					buffer = buffer + positionsChCoords[i];
					double analogValue = DigitalToAnalog(0, *buffer);
					ret[i][j + firstFrame] = analogValue;
				}
			}
			return;
		}
		
		private void GetRawDigitalDataOfDevice(short* buffer, short[][] ret, int firstFrame, int nFrames, short stride, ChCoord[] chCoords, int[] positionsChCoords)
		{	
			int nChannels = chCoords.Length;
			
			if (nChannels == 1)
			{
				short* readBuffer = buffer + positionsChCoords[0];

				for (int j = 0; j < nFrames; j++)
				{
					short[] tempRet = ret[0];
					int transIndex = j + firstFrame;
					// Flips a 12-bit sample: 0 becomes 4095, 4095 becomes 0 and 2048 becomes 2047.
					// The analog path does not use this; it applies the sign held in aConvLSB
					// instead.
					short digitalValue = (short)(4095 /*2^12 - 1*/ - *readBuffer);

					tempRet[transIndex] = digitalValue;
					readBuffer += stride;
				}
				return;
			}
			if (chCoords.Length == this.FileHeader.recordedChannelsCoords.Length)
			{
				for (int j = 0; j < nFrames; j++)
				{
					for (int i = 0; i < chCoords.Length; i++)
					{
						short[] tempRet = ret[i];
						int transIndex = j + firstFrame;

						short digitalValue = (short)(4095 - (*buffer));

						tempRet[transIndex] = digitalValue;
						buffer++;
					}
				}
				return;
			}
			short* readBuffer2 = buffer;
			for (int j = 0; j < nFrames; j++)
			{
				buffer = readBuffer2 + stride * j;

				for (int i = 0; i < chCoords.Length; i++)
				{
					buffer = buffer + positionsChCoords[i];
					ret[i][j + firstFrame] = (short)(4095 /*2^12 - 1*/ - *buffer);
				}
			}
			return;
		}

		private void dataAsPointer(short* buffer, short** ret, int firstFrame, int nFrames, short stride, ChCoord[] chCoords, int[] positionsChCoords)
		{
			int nChannels = chCoords.Length;

			if (nChannels == 1)
			{
				short* readBuffer = buffer + positionsChCoords[0];

				short* pRet = ret[0] + firstFrame;
				for (int j = 0; j < nFrames; j++)
				{
					*pRet = (short)(4095 /*2^12 - 1*/ - *readBuffer);
					readBuffer += stride;
					pRet++;
				}

				return;
			}
			if (chCoords.Length == this.FileHeader.recordedChannelsCoords.Length)
			{
				for (int j = 0; j < nFrames; j++)
				{
					for (int i = 0; i < chCoords.Length; i++)
					{

						short* pRet = ret[i] + (j + firstFrame);

						*pRet = (short)(4095 /*2^12 - 1*/ - *buffer);

						buffer++;
					}
				}
				return;
			}
			short* readBuffer2 = buffer;

			for (int j = 0; j < nFrames; j++)
			{
				buffer = readBuffer2 + stride * j;

				for (int i = 0; i < chCoords.Length; i++)
				{
					buffer = buffer + positionsChCoords[i];

					((ret[i]))[j + firstFrame] = (short)(4095 /*2^12 - 1*/ - *buffer);
				}
			}
			return;
		}

		private void GetRawDigitalDataOfDeviceBuffered(short* buffer, short* ret, int firstFrame, int nFrames, short stride, ChCoord[] chCoords, int[] positionsChCoords)
		{
			short* pRet = ret + firstFrame;
			int nChannels = chCoords.Length;

			if (nChannels == 1)
			{
				short* readBuffer = buffer + positionsChCoords[0];

				for (int j = 0; j < nFrames; j++)
				{
					*pRet = *readBuffer;
					readBuffer += stride;
					pRet++;
				}

				return;
			}

			short* readBuffer2 = buffer;

			for (int j = 0; j < nFrames; j++)
			{
				buffer = readBuffer2 + stride * j;

				for (int i = 0; i < chCoords.Length; i++)
				{
					buffer = buffer + positionsChCoords[i];
					*pRet = *buffer;
					pRet++;
				}
			}
			return;
		}

		#endregion

		#region system's methods: IDisposable, Dispose
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose method.
		/// </summary>
		/// <param name="disposing">If true disposes the managed resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Close runs at most once; later calls only set the flag again.
			if (!this.disposed)
			{
				Close();
			}

			this.disposed = true;
		}
		#endregion

		/// <summary>
		/// Defines the structure that holds essential information associated with a BRW file.
		/// </summary>
		public struct BrwFileLevel0Header
		{
			/// <summary>
			/// Integer representing the version of the BRW file format.
			/// </summary>
			public Int16 version;
			/// <summary>
			/// Offset (in bytes) from the beginning of the file for retrieving the data.
			/// </summary>
			public Int64 dataOffset;
			/// <summary>
			/// Offset (in bytes) from the beginning of the file for retrieving the footer.
			/// </summary>
			public Int64 footerOffset;
			/// <summary>
			/// Number of sample bits per channel.
			/// </summary>
			public Int16 numberOfBitsPerSample;
            /// <summary>
            /// ADC bitdepth or resolution.
            /// </summary>
            public Int16 bitDepth;
           /// <summary>
            /// Number of frames in the recording.
            /// </summary>
            public Int64 numberOfRecordedFrames;
			/// <summary>
			/// Recording sampling rate.
			/// </summary>
			public Int32 samplingFrequency;
			/// <summary>
			/// Minimum recording voltage.
			/// </summary>
			public double minimumVoltage;
			/// <summary>
			/// Maximun recording voltage.
			/// </summary>
			public double maximumVoltage;
			/// <summary>
			/// Number of MEA device rows.
			/// </summary>
			public Int16 numberOfRows;
			/// <summary>
			/// Number of MEA device columns.
			/// </summary>
			public Int16 numberOfColumns;
			/// <summary>
			/// Number of recorded analog channels.
			/// </summary>
			public Int32 numberOfRecordedChannels;
			/// <summary>
			/// Describe if the signal is inverted or not
			/// </summary>
			public double invertedSignal;
			/// <summary>
			/// List of pairs (row index, column index ) encoding the recorded analog channels.
			/// </summary>
			public ChCoord[] recordedChannelsCoords;
			/// <summary>
			/// Channel labeling convention (0=CCW/USA, 1=CW/REST_OF_WORLD).
			/// </summary>
			public ChLabelingConventions channelLabelingConvention;
		}

		/// <summary>
		/// Defines the structure that holds the footer of a BRW file.
		/// </summary>
		public class BrwFileLevel0Footer
		{
			/// <summary>
			/// Flag telling whether the recording belongs to a set of source files.
			/// </summary>
			internal bool IsMultiSource;

			/// <summary>
			/// Label shared by all the source files of the same recording.
			/// </summary>
			internal string SourceLabel;

			/// <summary>
			/// Index of this file among the source files of the recording.
			/// </summary>
			internal int PartNumber;

			/// <summary>
			/// The experiment notes.
			/// </summary>
			public ExpNotes experimentNotes;

            /// <summary>
            /// Clusters of channels stored in the file.
            /// </summary>
            public Cluster[] clusters;

			public BrwFileLevel0Footer()
			{
				this.IsMultiSource = false;
				this.SourceLabel = "";
                this.PartNumber = 0;
				this.experimentNotes = new ExpNotes();
				this.clusters = new Cluster[0];
			}
		}

		/// <summary>
		/// Structure handling reading and writing of the BRW files. This handler is used inside of the BrwFileLevel0 class.
		/// </summary>
		public struct BrwFileLevel0Handler
		{
			public bool isMultiSources;

			// For reading purposes.
			private string[] fileNames;
			// For writing purposes.
			private FileStream fileStream;
			// For writing purposes (Available only for Win).
			public NativeFileAccess fileAccessNative;
			// For writing purposes.
			public BinaryWriter binaryWriter;

			// For reading purposes.
			private BinaryReader binaryReader;

			// For reading multisources files.
			private int currentFile;
			// For reading multisources files.
			private long[] dataOffsets;
			long[] footerPositions;
			/// <summary>
			/// The handler is a struct held in a field and mutated through this.FileHandler.
			/// Copying it into a local would lose the opened streams and positions.
			/// </summary>
			public BinaryReader BinaryReader
			{
				get
				{
					if (this.isMultiSources)
					{
						return this.binaryReader;
					}
					return this.binaryReader;
				}
			}

			public FileStream FileStream
			{
				get
				{
					if (this.isMultiSources)
					{
						return this.fileStream;
					}
					return this.fileStream;
				}
				set
				{
					this.fileStream = value;
				}
			}

			public string[] FileNames
			{
				get
				{
					return this.fileNames;
				}
			}

			/// <summary>
			/// Reads the headers of all the files and sums up their recorded frames.
			/// </summary>
			/// <param name="fileNamesTemp"></param>
			/// <returns></returns>
			public BrwFileLevel0Header InitializeForReading(string[] fileNamesTemp)
			{
				fileNames = fileNamesTemp;
				if (fileNames.Length > 1)
				{
					this.isMultiSources = true;
				}
				else
				{
					this.isMultiSources = false;
				}

				this.currentFile = 0;
				this.dataOffsets = new long[fileNames.Length];
				this.footerPositions = new long[fileNames.Length];
				BrwFileLevel0Header h = new BrwFileLevel0Header();
				long totalFrames = 0;
				int i = 0;
				for (; i < fileNames.Length; i++)
				{
					this.SeekHeader(i);
					h = BrwFileLevel0.ReadHeader(this.binaryReader);
					this.dataOffsets[i] = h.dataOffset;
					// Stores the byte length of this part's sample data, not an absolute footer
					// position. SeekData and ReadBytesStream add the lengths up to walk the parts
					// as one stream.
					this.footerPositions[i] = h.footerOffset - h.dataOffset;
					totalFrames += h.numberOfRecordedFrames;
					this.CloseStream();
				}
				// Only the frame count is summed; every other field comes from the last part's
				// header. All parts are expected to share channels, depth and rate.
				h.numberOfRecordedFrames = totalFrames;

				return h;
			}

			public void InitializeForWriting(string fileName)
			{
				fileNames = new string[] { fileName };
			}

			public void CloseStream()
			{
				// Resets currentFile to 0, so a later read must start with SeekData rather than
				// continue from the last part.
				// A file opened for writing has no reader.
				if (this.isMultiSources)
				{
					this.binaryReader?.Close();
					this.fileStream?.Close();
					this.currentFile = 0;
				}
				else
				{
					this.binaryReader?.Close();
					this.fileStream?.Close();
					this.currentFile = 0;
				}
			}

			public void SeekHeader(int fileIndex)
			{
				this.fileStream = new FileStream(this.fileNames[fileIndex], FileMode.Open, FileAccess.Read);
				this.binaryReader = new BinaryReader(this.fileStream);
				this.currentFile = 0;
			}

			/// <summary>
			/// Opens the file holding the given data position and moves to it.
			/// </summary>
			/// <param name="position"></param>
			public void SeekData(long position)
			{

				if (this.isMultiSources)
				{
					long numberOfRecordedFramesTemp;

					this.currentFile = 0;
					numberOfRecordedFramesTemp = (this.footerPositions[this.currentFile]);

					// Finds the part holding the given byte of the concatenated data. With data
					// lengths 1000 and 1000, position 1500 selects part 1 at local offset 500. A
					// position exactly on a boundary stays at the end of the earlier part, and
					// ReadBytesStream then moves on.
					while (position > numberOfRecordedFramesTemp)
					{
						this.currentFile = this.currentFile + 1;
						try
						{
							numberOfRecordedFramesTemp += (this.footerPositions[this.currentFile]);
						}
						catch (Exception failwork)
						{
							AppMessagesManager.Instance.AddException(failwork);
							return;
						}
					}

					numberOfRecordedFramesTemp -= this.footerPositions[this.currentFile];

					this.fileStream = new FileStream(this.fileNames[this.currentFile], FileMode.Open, FileAccess.Read);
					this.binaryReader = new BinaryReader(this.fileStream);
					this.fileStream.Seek(this.dataOffsets[this.currentFile] + position - numberOfRecordedFramesTemp, SeekOrigin.Begin);

				}
				else
				{
					this.fileStream = new FileStream(this.fileNames[0], FileMode.Open, FileAccess.Read);
					this.binaryReader = new BinaryReader(this.fileStream);

					this.fileStream.Seek(this.dataOffsets[0] + position, SeekOrigin.Begin);
					this.currentFile = 0;
				}
			}

			public void SeekFooter(int fileIndex)
			{
				this.fileStream = new FileStream(this.fileNames[fileIndex], FileMode.Open, FileAccess.Read);
				this.binaryReader = new BinaryReader(this.fileStream);

				this.fileStream.Seek(this.dataOffsets[fileIndex] + this.footerPositions[fileIndex], SeekOrigin.Begin);
				this.currentFile = 0;
			}

			/// <summary>
			/// Reads the given number of bytes, continuing into the next source files if needed.
			/// </summary>
			/// <param name="count"></param>
			/// <returns></returns>
			public byte[] ReadBytesStream(int count)
			{

				if (this.isMultiSources)
				{

					long currentPositionTemp = (this.fileStream.Position - this.dataOffsets[this.currentFile]) + count;
					long footerPositionsTemp = this.footerPositions[this.currentFile];

					// The request runs past this part's data. The tail is read first, then whole
					// parts or the rest come from the following files. For example, 300 bytes
					// left, a 1000-byte request and a 500-byte next part gives 300 + 500 + 200
					// from the third file.
					if (currentPositionTemp > footerPositionsTemp)
					{
						byte[] byteTemp2 = new byte[count];
						int inSide = (int)(this.footerPositions[this.currentFile] - this.fileStream.Position + this.dataOffsets[this.currentFile]);
						int lastpart = inSide;

						Array.Copy(this.binaryReader.ReadBytes(inSide), byteTemp2, inSide);

						int reminder = count - inSide;

						while (reminder > 0)
						{
							this.binaryReader.Close();
							this.fileStream.Close();

							this.currentFile++;
							this.fileStream = new FileStream(this.fileNames[this.currentFile], FileMode.Open, FileAccess.Read);
							this.binaryReader = new BinaryReader(this.fileStream);
							this.fileStream.Seek(this.dataOffsets[this.currentFile], SeekOrigin.Begin);
							if (reminder > this.footerPositions[this.currentFile])
							{
								Array.Copy(this.binaryReader.ReadBytes((int)this.footerPositions[this.currentFile]),
											   0,
											   byteTemp2,
											   lastpart,
											   (int)this.footerPositions[this.currentFile]);

								lastpart = lastpart + (int)this.footerPositions[this.currentFile];
								reminder = reminder - (int)this.footerPositions[this.currentFile];
							}
							else
							{
								Array.Copy(this.binaryReader.ReadBytes(reminder),
											   0,
											   byteTemp2,
											   lastpart,
											   reminder);

								reminder = 0;
							}
						}

						return byteTemp2;
					}

					return this.binaryReader.ReadBytes(count);
				}

				return this.binaryReader.ReadBytes(count);
			}
		}
	}
}
