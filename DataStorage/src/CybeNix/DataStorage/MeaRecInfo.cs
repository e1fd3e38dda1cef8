using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.Devices;
using static CybeNix.Common.Utilities;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// Describes the recording of one MEA device: its source files, chip, sampling, AD conversion
    /// and recorded streams. The OnRecording members hold the settings of a recording being
    /// acquired.
    /// </summary>
    [Serializable]
    public partial class MeaRecInfo
    {
        #region Fields
        private DataFileFormat sourceFileFormat;
        private string[] sourceFilePaths;
        private string[] sourceFileHashes;
        private int deviceNumber;
        private string deviceName;
        private MeaChip meaChip;
        private double samplingRate;
        private long nRecFrames;
        private int bitDepth;
        private double minVoltage;
        private double maxVoltage;
        private double invertedSignal;
        private List<MeaStream> streams = new List<MeaStream>();
        private bool isInfoUpdated;

        // Settings of a recording being acquired.
        private ChCoord[][] acqChs = new ChCoord[0][];
        private bool isRawStreamEnabled = true;
        private bool isSpikeStreamEnabled = true;
        private NoiseEvaluation noiseEvaluation;
        private Dictionary<ChCoord, float[]> manualStdMean;
        #endregion

        #region Constructors
        /// <summary>
        /// Describes a recording stored in files; the hashes of the files are computed here.
        /// </summary>
        public MeaRecInfo(DataFileFormat sourceFileFormat, string[] sourceFilePaths, int deviceNumber, MeaChip meaChip,
            double samplingRate, long nRecFrames, int bitDepth, double minVoltage, double maxVoltage, double invertedSignal)
            : this(sourceFileFormat, sourceFilePaths, IOUtilities.GetBrwFileHash(sourceFilePaths), deviceNumber, meaChip,
                samplingRate, nRecFrames, bitDepth, minVoltage, maxVoltage, invertedSignal)
        {
        }

        public MeaRecInfo(DataFileFormat sourceFileFormat, string[] sourceFilePaths, string[] sourceFileHashes, int deviceNumber,
            MeaChip meaChip, double samplingRate, long nRecFrames, int bitDepth, double minVoltage, double maxVoltage, double invertedSignal)
        {
            this.sourceFileFormat = sourceFileFormat;
            this.sourceFilePaths = sourceFilePaths;
            this.sourceFileHashes = sourceFileHashes;
            this.deviceNumber = deviceNumber;
            this.deviceName = "Dev" + deviceNumber;
            this.meaChip = meaChip;
            this.samplingRate = samplingRate;
            this.nRecFrames = nRecFrames;
            this.bitDepth = bitDepth;
            this.minVoltage = minVoltage;
            this.maxVoltage = maxVoltage;
            this.invertedSignal = invertedSignal;
        }
        #endregion

        #region Source and device
        public DataFileFormat SourceFileFormat
        {
            get { return sourceFileFormat; }
        }

        public string[] SourceFilePaths
        {
            get { return sourceFilePaths; }
        }

        public string[] SourceFileHashes
        {
            get { return sourceFileHashes; }
        }

        public int DeviceNumber
        {
            get { return deviceNumber; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public MeaChip MeaChip
        {
            get { return meaChip; }
        }

        /// <summary>
        /// True once the source paths have changed since the info was last saved.
        /// </summary>
        public bool IsInfoUpdated
        {
            get { return isInfoUpdated; }
        }

        public void InfoSaved()
        {
            isInfoUpdated = false;
        }

        /// <summary>
        /// Points the info at the given source files; fails, leaving the paths unchanged, when one
        /// of them does not exist.
        /// </summary>
        public bool UpdateSourceFilePaths(string[] paths)
        {
            if (paths.Any(p => !File.Exists(p)))
                return false;
            sourceFilePaths = paths;
            isInfoUpdated = true;
            return true;
        }
        #endregion

        #region Sampling and AD conversion
        public double SamplingRate
        {
            get { return samplingRate; }
        }

        public long NRecFrames
        {
            get { return nRecFrames; }
            set { nRecFrames = value; }
        }

        public double RecDurationMs
        {
            get { return FramesToMs(nRecFrames); }
        }

        public double RecDurationSec
        {
            get { return FramesToSec(nRecFrames); }
        }

        public int BitDepth
        {
            get { return bitDepth; }
        }

        /// <summary>
        /// Bits a sample takes in the data: the bit depth rounded up to whole bytes.
        /// </summary>
        public int NBitsPerChSample
        {
            get { return (bitDepth + 7) / 8 * 8; }
        }

        public double MinVoltage
        {
            get { return minVoltage; }
        }

        public double MaxVoltage
        {
            get { return maxVoltage; }
        }

        /// <summary>
        /// -1 when the voltage falls as the digital value rises, 1 otherwise.
        /// </summary>
        public double InvertedSignal
        {
            get { return invertedSignal; }
        }

        /// <summary>
        /// Voltage step of one AD count: voltage = count * GetADCCountsToMV + GetMVOffset. With
        /// inverted false the sign of the signal is left out.
        /// </summary>
        public double GetADCCountsToMV(bool inverted)
        {
            return (inverted ? invertedSignal : 1) * (maxVoltage - minVoltage) / Math.Pow(2, bitDepth);
        }

        public double GetMVOffset(bool inverted)
        {
            return (inverted ? invertedSignal : 1) * minVoltage;
        }

        public long MsToFrames(double ms)
        {
            return (long)Math.Round(Converters.MsToFrames(ms, samplingRate));
        }

        public double FramesToMs(long frames)
        {
            return frames * Converters.GetConversionFactor(TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, samplingRate);
        }

        public double FramesToSec(long frames)
        {
            return frames * Converters.GetConversionFactor(TimeUnitMeasures.Frames, TimeUnitMeasures.Seconds, samplingRate);
        }
        #endregion

        #region Streams
        /// <summary>
        /// The streams set and enabled for recording (a stream is enabled until the OnRecording
        /// members disable it).
        /// </summary>
        private MeaStream[] RecStreams
        {
            get
            {
                return streams.Where(s => s.StreamType == StreamType.Raw ? isRawStreamEnabled :
                    s.StreamType != StreamType.Spikes || isSpikeStreamEnabled).ToArray();
            }
        }

        public int NRecStreams
        {
            get { return RecStreams.Length; }
        }

        public StreamType[] RecStreamTypes
        {
            get { return RecStreams.Select(s => s.StreamType).ToArray(); }
        }

        /// <summary>
        /// True when the stream is set and enabled for recording.
        /// </summary>
        public bool ContainStream(StreamType streamType)
        {
            return RecStreams.Any(s => s.StreamType == streamType);
        }

        /// <summary>
        /// The channels of the given stream (enabled or not), none when the stream is not set.
        /// </summary>
        public ChCoord[] GetRecChs(StreamType streamType)
        {
            MeaStream stream = streams.FirstOrDefault(s => s.StreamType == streamType);
            return stream == null ? new ChCoord[0] : stream.RecChs;
        }

        public int GetNRecChs(StreamType streamType)
        {
            return GetRecChs(streamType).Length;
        }

        public void ClearStreams()
        {
            streams.Clear();
        }

        public void SetRawStream(ChCoord[] chs)
        {
            SetStream(new MeaStream(StreamType.Raw, chs));
        }

        /// <summary>
        /// Sets the raw stream to the channels of all the given groups, each channel once.
        /// </summary>
        public void SetRawStream(ChCoord[][] chs)
        {
            SetRawStream(chs.SelectMany(e => e).Distinct().ToArray());
        }

        public void SetSpikeStream(ChCoord[] chs, SpikeDetSettings.Parameters spikeDetParams)
        {
            SetStream(new MeaStream(StreamType.Spikes, chs, spikeDetParams));
        }

        public void SetSpikeStream(ChCoord[][] chs, SpikeDetSettings.Parameters spikeDetParams)
        {
            SetSpikeStream(chs.SelectMany(e => e).Distinct().ToArray(), spikeDetParams);
        }

        private void SetStream(MeaStream stream)
        {
            streams.RemoveAll(s => s.StreamType == stream.StreamType);
            streams.Add(stream);
        }

        public bool IsSetRawStream
        {
            get { return streams.Any(s => s.StreamType == StreamType.Raw); }
        }

        public bool IsSetSpikeStream
        {
            get { return streams.Any(s => s.StreamType == StreamType.Spikes); }
        }

        public ChCoord[] RawRecChs
        {
            get { return GetRecChs(StreamType.Raw); }
        }

        public int RawNRecChs
        {
            get { return RawRecChs.Length; }
        }

        public ChCoord[] SpikeRecChs
        {
            get { return GetRecChs(StreamType.Spikes); }
        }

        public int SpikeNRecChs
        {
            get { return SpikeRecChs.Length; }
        }

        /// <summary>
        /// The channels of all the streams, each once, in stream order.
        /// </summary>
        public ChCoord[] AllRecChs
        {
            get { return streams.SelectMany(s => s.RecChs).Distinct().ToArray(); }
        }

        public int AllNRecChs
        {
            get { return AllRecChs.Length; }
        }

        /// <summary>
        /// The spike detection parameters of the spike stream, null when it is not set.
        /// </summary>
        public SpikeDetSettings.Parameters SpikeDetParams
        {
            get
            {
                MeaStream stream = streams.FirstOrDefault(s => s.StreamType == StreamType.Spikes);
                return stream == null ? null : (SpikeDetSettings.Parameters)stream.RecParams;
            }
        }

        public SpikeDetSettings SpikeDetSettings
        {
            get
            {
                SpikeDetSettings settings = new SpikeDetSettings();
                settings.Chs = SpikeRecChs;
                settings.Params = SpikeDetParams;
                return settings;
            }
        }
        #endregion

        #region On recording
        /// <summary>
        /// Sets the channels acquired in each frame, group after group.
        /// </summary>
        public void OnRecordingChangeSettings(ChCoord[][] acqChs)
        {
            this.acqChs = acqChs;
        }

        public int OnRecordingGetNBytesPerAcqFrame()
        {
            return acqChs.Sum(e => e.Length) * meaChip.NBytesPerSample;
        }

        /// <summary>
        /// Bytes of the raw data the recording writes.
        /// </summary>
        public long OnRecordingGetExpectedFileSize()
        {
            return IsRecRawStream ? nRecFrames * RawNRecChs * meaChip.NBytesPerSample : 0;
        }

        public void OnRecordingSetDestPath(string path)
        {
            sourceFilePaths = new string[] { path };
        }

        public void OnRecordingSetDuration(double value, TimeUnitMeasures unit)
        {
            nRecFrames = (long)Math.Round(value * Converters.GetConversionFactor(unit, TimeUnitMeasures.Frames, samplingRate));
        }

        public void OnRecordingStreamsEnabledState(RecMode recMode)
        {
            isRawStreamEnabled = recMode.HasRawStream();
            isSpikeStreamEnabled = recMode.HasSpikeStream();
        }

        public void OnRecordingRawStreamEnabledState(bool enabled)
        {
            isRawStreamEnabled = enabled;
        }

        public void OnRecordingSpikeStreamEnabledState(bool enabled)
        {
            isSpikeStreamEnabled = enabled;
        }

        public void OnRecordingAllStreamsEnabledState(bool enabled)
        {
            isRawStreamEnabled = enabled;
            isSpikeStreamEnabled = enabled;
        }

        /// <summary>
        /// True when the raw stream is set and enabled for recording.
        /// </summary>
        public bool IsRecRawStream
        {
            get { return ContainStream(StreamType.Raw); }
        }

        public bool IsRecSpikeStream
        {
            get { return ContainStream(StreamType.Spikes); }
        }

        public void OnRecordingSetNoiseEvaluation(NoiseEvaluation noiseEvaluation, Dictionary<ChCoord, float[]> manualStdMean)
        {
            this.noiseEvaluation = noiseEvaluation;
            this.manualStdMean = manualStdMean;
        }

        public NoiseEvaluation OnRecordingGetNoiseEvaluation()
        {
            return noiseEvaluation;
        }

        public Dictionary<ChCoord, float[]> OnRecordingGetManualStdMean()
        {
            return manualStdMean;
        }
        #endregion
    }
}
