/*
 * Declares the shared vocabulary for reading recorded MEA files: a file-format enum, a file-level
 * enum, a stop-recording callback signature, a read-error code set, and the ISrcMeaFile read
 * contract. Apart from its file-wide properties, ISrcMeaFile takes an MEA device number in each
 * query, picks channels through ChCoord arrays and reads data in frame windows.
 */
using System;
using CybeNix.Common;

namespace CybeNix.DataStorage
{
	public enum DataFileFormat
	{
		/// <summary>
		/// Unknown is placed at -1 so the two known formats keep the values 0 and 1.
		/// </summary>
		Unknown = -1,
		Brw = 0,
		MCRack = 1
	}

    public delegate void StopRecordingDelegate(bool userStopped);

	public interface ISrcMeaFile : IDisposable
	{
		short NStreams { get; }
		StreamType[] StreamTypes { get; }

		short NMeaDevices { get; }
		int[] MeaDeviceNumbers { get; }

		DataFileFormat DataFileFormat { get; }
		string[] DataFilePaths { get; }
		
		ExpNotes ExpNotes { get; }

		void Close();

		bool ExistDeviceNumber(int meaDevNo);
		bool ExistStream(int meaDevNo, StreamType streamType);
		bool ExistRawStream(int meaDevNo);
		bool ExistSpikeStream(int meaDevNo);

		short GetNStreams(int meaDevNo);
		StreamType GetRawStreamType(int meaDevNo);
		StreamType GetSpikeStreamType(int meaDevNo);
		StreamType[] GetStreamTypes(int meaDevNo);
		MeaRecInfo GetMeaRecInfo(int meaDevNo);
		int GetNBytesPerChSample(int meaDevNo);
		int GetBitDepth(int meaDevNo);

		string GetDeviceName(int meaDevNo);
		bool[][] GetMeaDeviceLayout(int meaDevNo);
		int GetMeaDeviceLayoutNRows(int meaDevNo);
		int GetMeaDeviceLayoutNColumns(int meaDevNo);

		ChLabelingConventions GetChLabelingConvention(int meaDevNo);
		int GetNRecChs(int meaDevNo, StreamType streamType);
		ChCoord[] GetRecChs(int meaDevNo, StreamType streamType);
		int GetChIndex(int meaDevNo, StreamType streamType, ChCoord chCoord);

		long GetRecNFrames(int meaDevNo);
		double GetRecDuration(int meaDevNo);
		double GetSamplingRate(int meaDevNo);
		/// <summary>
		/// The three raw readers address the same window, nFrames frames starting at frame
		/// nFramesOffset for the channels listed in chCoords, and differ only in the element type
		/// they return.
		/// </summary>
		double[][] GetRawAnalogData(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames);
		short[][] GetRawDigitalData(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames);
		byte[] GetRawDigitalDataBytes(int meaDevNo, ChCoord[] chCoords, long nFramesOffset, long nFrames);

		long GetDiscontinuousStreamCharacteristicPeriod(int meaDevNo, StreamType streamType);

		int[] GetNDetectedSpikes(int meaDevNo, ChCoord[] chCoords);
		/// <summary>
		/// The frame window is half-open: spikes at fromFrameInclusive are included, those at
		/// toFrameExclusive are not.
		/// </summary>
		long[][] GetSpikes(int meaDevNo, ChCoord[] chCoords, long fromFrameInclusive, long toFrameExclusive);
	}

	/// <summary>
	/// To indicate if a file is Chip version 1 or version 2
	/// </summary>
	public enum BrwFileLevel
	{
		/// <summary>
		/// Unknown is 0 here, unlike DataFileFormat, so default(BrwFileLevel) and an uninitialised
		/// field both read as Unknown.
		/// </summary>
		Unknown = 0, 
		Level0 = 1,
		Level1 = 2
	}

	/// <summary>
	/// Reason for which a MC_Card.dll read may failed...
	/// Be careful: flaged as "do not modify" in the MC_Card.dll VC++ source 
	/// so DO NOT CHANGE the order or value of this enums members!!
	/// </summary>
	public enum FileReadError
	{
		/// <summary>
		/// Success is 0, so default(FileReadError) means no error.
		/// </summary>
		Success = 0,
		ReadProtected = 1,
		HardwareProblem = 2
	}
}
