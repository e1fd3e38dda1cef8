/*
 * Wraps one multi-electrode recording device, fed either by a live acquisition stream (direct
 * mode) or by an ISrcMeaFile source. It converts between raw digital samples and analog values
 * using an offset and gain taken from the recording's voltage range and bit depth. In direct mode
 * the scheduler calls PreConsume and then ConsumeGreedy for each received byte block; that masks
 * the bytes into frames, demultiplexes them into rawBuffer and raises AcquisitionProgressChanged.
 * In file mode StartFillingBuffer builds a channel-to-index map and starts a thread that copies
 * 4096-frame chunks from the file into rawBuffer. A buffer has to be mounted before either filling
 * path runs, and every file read moves the shared currentFrame.
 */
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.Diagnostic;
using Queues;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CybeNix.DataProcessing
{
    public class Device: DataReceiver<byte>, IDisposable
    {
        /// <summary>
        /// Lock object taken while reading the mask's channel lookup and while PreConsume resets
        /// the cycle counter.
        /// </summary>
        object critSect = new object();

        /// <summary>
        /// QueueTotalCount counts every frame ever enqueued and QueueCount only the frames still
        /// held, so the first/last frame properties below are derived from both.
        /// </summary>
        private MultiCBufferSlim<short> rawBuffer;
        private bool isDisposed;
        /// <summary>
        /// Chosen by the constructor; Reinitialize accepts calls only when true, and
        /// RawBufferChsToIndexes uses it to pick the mask lookup or rawBufferChToIndexMap.
        /// </summary>
        private bool isDirectMode;
        private int meaDevNumber;
        private MeaRecInfo meaRecInfo;
        private MultiCBuffer<short> channelBuffers;
        private double analogOffset;
        private double analogToDigitalGain;
        private MeaAcqMask meaMask;
        private Thread readingThread;
        private ISrcMeaFile iSourceMea;
        /// <summary>
        /// Built by StartFillingBuffer from the channels passed there, so file-mode index lookups
        /// need that call to have happened first.
        /// </summary>
        private Dictionary<ChCoord, int> rawBufferChToIndexMap;
        /// <summary>
        /// Every GetRaw...Data call sets this to offset + frames read, so the ...Next... variants
        /// continue where the previous read ended.
        /// </summary>
        public long currentFrame;
        private SWorker worker = new SWorker("Device");
        /// <summary>
        /// PreConsume sets this to -1, so the first ConsumeGreedy of a run records cycle 0.
        /// </summary>
        private long bufferFillingCycleCount;

        /// <summary>
        /// Direct-mode constructor: there is no source file, and acquisition data arrives through
        /// ConsumeGreedy.
        /// </summary>
        public Device(int meaDevNo, MeaRecInfo meaRecInfo)
        {
            isDirectMode = true;
            meaDevNumber = meaDevNo;
            channelBuffers = new MultiCBuffer<short>();
            // Example: InvertedSignal 1, MinVoltage -1, MaxVoltage 1, BitDepth 12 gives offset -1
            // and gain 2/4096, so digital 2048 converts to -1 + 1 = 0.
            analogOffset = meaRecInfo.InvertedSignal * meaRecInfo.MinVoltage;
            analogToDigitalGain =
                meaRecInfo.InvertedSignal * ((meaRecInfo.MaxVoltage - meaRecInfo.MinVoltage) / Math.Pow(2, meaRecInfo.BitDepth));
            // isDirectMode must already be true here or Reinitialize throws; Reinitialize is also
            // what stores meaRecInfo and builds the mask.
            Reinitialize(meaRecInfo);
        }

        /// <summary>
        /// File-mode constructor: recording info is read from the source for this device number,
        /// and Reinitialize cannot be used afterwards.
        /// </summary>
        public Device(int meaDevNo, ISrcMeaFile iSourceMea)
        {
            isDirectMode = false;
            meaDevNumber = meaDevNo;
            this.iSourceMea = iSourceMea;
            meaRecInfo = iSourceMea.GetMeaRecInfo(meaDevNo);
            analogOffset = meaRecInfo.InvertedSignal * meaRecInfo.MinVoltage;
            analogToDigitalGain =
                meaRecInfo.InvertedSignal * ((meaRecInfo.MaxVoltage - meaRecInfo.MinVoltage) / Math.Pow(2, meaRecInfo.BitDepth));
        }

        public MeaRecInfo MeaRecInfo { get { return meaRecInfo; } }
        public MeaChip MeaChip { get { return meaRecInfo.MeaChip; } }
        public int DeviceNumber { get { return meaDevNumber; } }
        /// <summary>
        /// False when there is no source file; otherwise the source decides.
        /// </summary>
        public bool ExistRawStream { get { return iSourceMea == null ? false : iSourceMea.ExistRawStream(meaDevNumber); } }
        public ISrcMeaFile ISourceMea { get { return iSourceMea; } }
        public MultiCBufferSlim<short> RawBuffer { get { return rawBuffer; } }
        public Int64 RawBufferLastFrame { get { return rawBuffer.QueueTotalCount; } }
        /// <summary>
        /// Example: 10000 frames enqueued in total with 4000 still held gives first frame 6000.
        /// </summary>
        public Int64 RawBufferFirstFrame { get { return rawBuffer.QueueTotalCount - rawBuffer.QueueCount; } }
        public SWorker SWorker { get { return worker; } }

        /// <summary>
        /// The scheduler asks for these delegates: PreConsume once, then ConsumeGreedy per received
        /// block.
        /// </summary>
        public override Action ConsumeCycleTarget() { return ConsumeGreedy; }
        public override Action PreConsumeTarget() { return PreConsume; }

        public void Reinitialize(MeaRecInfo meaRecInfo)
        {
            if (!isDirectMode) throw new InvalidOperationException();

            this.meaRecInfo = meaRecInfo;
            // The mask covers all recorded channels and supplies the bytes per frame, channel
            // count and channel lookup that ConsumeGreedy and RawBufferChsToIndexes rely on.
            meaMask = meaRecInfo.OnRecordingGetAcqMask(meaRecInfo.AllRecChs);
        }

        public int[] RawBufferChsToIndexes(ChCoord[] chs)
        {
            int[] indexes = new int[chs.Length];
            if (isDirectMode)
            {
                var lookup = meaMask.ChLookup;
                // Polls every 10 ms until the mask's channel lookup exists; there is no timeout,
                // so the call blocks for as long as it stays null.
                while (lookup == null)
                {
                    System.Threading.Thread.Sleep(10);
                    lookup = meaMask.ChLookup;
                }
                lock (critSect)
                    for (int counter = 0; counter < chs.Length; counter++)
                        indexes[counter] = meaMask.ChLookup[chs[counter]];
            }
            else
            {
                // A channel that was not in StartFillingBuffer's list makes the dictionary throw
                // KeyNotFoundException.
                for (int idx = 0; idx < chs.Length; idx++)
                    indexes[idx] = rawBufferChToIndexMap[chs[idx]];
            }
            return indexes;
        }

        /// <summary>
        /// With a source file the window is centred on currentFrame: currentFrame 1000 and 200
        /// integration frames give 900 to 1100, then clamped to [0, NRecFrames]. The returned grid
        /// is laid out by chip rows and columns.
        /// </summary>
        public double[][] GetVariance(long currentFrame, int numIntegrationFrames, double gain, double valMinScale, bool avoidSaturation, params double[] vals)
        {
            long startingFrame, endingFrame;
            if (iSourceMea != null)
            {
                startingFrame = currentFrame - numIntegrationFrames / 2;
                endingFrame = currentFrame + numIntegrationFrames / 2;
            }
            else
            {
                if (currentFrame > 0)
                    endingFrame = meaRecInfo.NRecFrames - currentFrame / 2 + numIntegrationFrames / 2;
                else
                    endingFrame = meaRecInfo.NRecFrames;
                startingFrame = endingFrame - numIntegrationFrames;
                if (startingFrame < 0)
                    return null;
            }
            if (startingFrame < 0)
                startingFrame = 0;
            long nFrames = meaRecInfo.NRecFrames;
            if (endingFrame > nFrames)
                endingFrame = nFrames;
            // An empty or inverted window is only reported; the method carries on with that frame
            // count.
            if (endingFrame - startingFrame <= 0)
                AppMessagesManager.Instance.AddException(
                    new Exception("The ending frame number has to be strictly greater then the starting frame number"));
            long nCheckFrames = endingFrame - startingFrame;
            ChCoord[] diChs = MeaRecInfo.RawRecChs;
            double[][] result = new double[meaRecInfo.MeaChip.LayoutNRows][];
            for (int chCtr = 0; chCtr < result.Length; chCtr++)
                result[chCtr] = new double[meaRecInfo.MeaChip.LayoutNCols];

            // When vals is given it must hold at least two values: vals[1] is a percentage of the
            // span vals[0] - valMinScale; e.g. vals {100, 10} with valMinScale 0 gives a threshold
            // of 10.
            double amplitudeThreshold = 0;
            if (vals.Length > 0)
            {
                double T = vals[0] - valMinScale;
                amplitudeThreshold = vals[1] / 100 * T;
            }

            // Reaching the read without a source file always ends in InvalidOperationException.
            if (iSourceMea == null)
                throw new InvalidOperationException();

            // Reading also advances currentFrame to the window end.
            double[][] rawAnalogData = GetRawAnalogData(diChs, startingFrame, nCheckFrames);
            for (int counter = 0; counter < diChs.Length; counter++)
            {
                // ChCoord rows and columns are 1-based, hence the -1; grid cells with no recorded
                // channel stay 0.
                result[diChs[counter].Row - 1][diChs[counter].Col - 1] = Functions.SimpleVariance(rawAnalogData[counter], gain, valMinScale, avoidSaturation, amplitudeThreshold);
            }
            return result;
        }

        /// <summary>
        /// frameNumber -1 selects frame NRecFrames - numDisplayedFrames/2 and returns null if that
        /// is not positive; any other value is used as given.
        /// </summary>
        public double[][] GetPotential(long frameNumber, int numDisplayedFrames)
        {
            ChCoord[] diChs = MeaRecInfo.RawRecChs;
            double[][] lastMD = new double[meaRecInfo.MeaChip.LayoutNRows][];
            for (int chCtr = 0; chCtr < lastMD.Length; chCtr++)
                lastMD[chCtr] = new double[meaRecInfo.MeaChip.LayoutNCols];

            long lastframe;
            if (frameNumber == -1)
            {
                lastframe = meaRecInfo.NRecFrames - numDisplayedFrames / 2;
                if (lastframe <= 0)
                    return null;
            }
            else
                lastframe = frameNumber;
            if (iSourceMea == null)
                throw new InvalidOperationException();
            {
                int di;
                double[][] rawAnalogData = GetRawAnalogData(diChs, lastframe, 1);
                for (di = 0; di < diChs.Length; di++)
                    lastMD[diChs[di].Row - 1][diChs[di].Col - 1] = rawAnalogData[di][0] > -3712.5 && rawAnalogData[di][0] < 3712.5 ? rawAnalogData[di][0] : 0;
            }
            return lastMD;
        }

        public void UnMountRawBuffer()
        {
            // A missing buffer is ignored.
            if (rawBuffer != null) rawBuffer.Unmount();
        }

        public void MountBuffer(int chQueueSize, CancellationToken token)
        {
            // A growable buffer with one queue per recorded channel, each starting at chQueueSize
            // and allowed to grow up to Int32.MaxValue.
            rawBuffer = new MultiCBufferSlim<short>(chQueueSize, Mode.Growable, meaRecInfo.AllNRecChs, null, token);
            rawBuffer.SizeLimit = Int32.MaxValue;
        }

        private void PreConsume()
        {
            // Resets the counter so the first ConsumeGreedy of a new run increments it to 0.
            lock (critSect) BufferFillingCycleCount = -1;
        }

        public Int64 BufferFillingCycleCount
        {
            get { return bufferFillingCycleCount; }
            set
            {
                bufferFillingCycleCount = value;
            }
        }

        /// <summary>
        /// Registers its worker with the scheduler, bumps the cycle count, then masks receivedData
        /// into frames. With NFramesToBuffer set (not -1) the block is cut to fit: limit 10000,
        /// 9500 already buffered and 1000 received gives 500 enqueued and lastCycle. Exceptions are
        /// reported and swallowed, so completion is always signalled, and only after that is a
        /// final buffer marked finished.
        /// </summary>
        private void ConsumeGreedy()
        {
            Scheduler scheduler = AcqController.Scheduler;
            SWorker worker = this.worker;
            scheduler.RequestToStart(worker);
            long localbufferFillingCycleCount = BufferFillingCycleCount + 1;
            BufferFillingCycleCount = localbufferFillingCycleCount;
            bool lastCycle = false;
            try
            {
                if (receivedData == null)
                {
                    // With no data, completion is still signalled so the scheduler is not left
                    // waiting.
                    AcqController.Scheduler.SignalCompletion(this.worker);
                    return;
                }
                // Integer division drops any trailing partial frame.
                Int32 frameCount = receivedData.Length / meaMask.NBytesAcqFrame;
                if (AcqController.NFramesToBuffer != -1 &&
                    rawBuffer.QueueTotalCount + frameCount > AcqController.NFramesToBuffer)
                {
                    frameCount = (Int32)(AcqController.NFramesToBuffer - rawBuffer.QueueTotalCount);
                    lastCycle = true;
                }
                short[] decollated = meaMask.GetMaskedInt16(receivedData, 0, frameCount);
                // The masked array is interleaved per frame, so its length divided by the mask's
                // channel count gives frames per channel.
                rawBuffer.EnqueueValuesDeMux(decollated, decollated.Length / meaMask.NChsMask);
                OnAcquisitionProgressChanged(new LongProgressChangedEventArgs((Int32)rawBuffer.QueueTotalCount));
            }
            catch(Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            AcqController.Scheduler.SignalCompletion(this.worker);
            if (lastCycle)
                rawBuffer.EnqueueingFinished();
        }

        void OnAcquisitionProgressChanged(LongProgressChangedEventArgs e)
        {
            // Copying the delegate first avoids a race if the last handler unsubscribes between
            // the check and the call.
            var handler = AcquisitionProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        public void MountBuffer(MultiCBufferSlim<short> rawBuffer)
        {
            // The previous buffer is unmounted before being replaced.
            if (this.rawBuffer != null)
                this.rawBuffer.Unmount();
            this.rawBuffer = rawBuffer;
        }

        /// <summary>
        /// Checks the range against the file's frame count and fills the index map before starting
        /// the thread, so RawBufferChsToIndexes works as soon as this returns. The loader thread is
        /// named after the calling thread.
        /// </summary>
        public void StartFillingBuffer(ChCoord[] chs, long startFrame, long nFrames, CancellationToken cancelToken)
        {
            long defNFrames;
            defNFrames = iSourceMea.GetRecNFrames(meaDevNumber);
            if (startFrame + nFrames > defNFrames)
                throw new ArgumentException("Data requested out of the available range.");
            this.rawBufferChToIndexMap = new Dictionary<ChCoord, int>(chs.Length);
            for (int i = 0; i < chs.Length; i++)
                this.rawBufferChToIndexMap[chs[i]] = i;

            readingThread = new Thread(() => FillBuffer(chs, startFrame, nFrames, cancelToken));
            readingThread.Name = "Loader for " + Thread.CurrentThread.Name;
            readingThread.Start();
        }

        private void FillBuffer(ChCoord[] chs, long startFrame, long nFrames, CancellationToken cancelToken)
        {
            try
            {
                // Chunks of 4096 frames, with EnqueueSignal set to the same size; the last chunk
                // is shortened, so nFrames 10000 is read as 4096, 4096, 1808.
                const int frLimit = 4096;
                int frCount = frLimit;
                rawBuffer.EnqueueSignal = frCount;
                long frame = startFrame;
                while (frame < startFrame + nFrames)
                {
                    // Cancelling still reaches EnqueueingFinished. An exception is reported and
                    // also marks the buffer finished.
                    if (cancelToken.IsCancellationRequested)
                        break;
                    if (frame + frCount > startFrame + nFrames)
                        frCount = (Int32)(startFrame + nFrames - frame);
                    // GetRawDigitalData also moves currentFrame, so file reads made during filling
                    // see it change.
                    rawBuffer.EnqueueValues(GetRawDigitalData(chs, frame, frCount));
                    frame += frCount;
                }
                rawBuffer.EnqueueingFinished();
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
                rawBuffer.EnqueueingFinished();
            }
        }

        public Int64 GetCurrentFrameNumber()
        {
            return currentFrame;
        }

        public void SeekFrameNumber(long frameNumber)
        {
            currentFrame = frameNumber;
        }

        /// <summary>
        /// Each sample maps linearly: analog = analogOffset + analogToDigitalGain × digital.
        /// </summary>
        [Obsolete("While converting a large number of sampled, calling this method repeatedly affect performance; instead use the overloaded method taking multiple values.")]
        public double DigitalToAnalog(short sample)
        {
            return analogOffset + analogToDigitalGain * sample;
        }

        [Obsolete("While converting a large number of sampled, calling this method repeatedly affect performance; instead use the overloaded method taking multiple values.")]
        public double DigitalToAnalog(double sample)
        {
            return analogOffset + analogToDigitalGain * sample;
        }

        public double[][] DigitalToAnalog(short[][] digitalData)
        {
            double[][] result = new double[digitalData.Length][];
            for (int i = 0; i < digitalData.Length; i++)
                result[i] = DigitalToAnalog(digitalData[i]);
            return result;
        }

        public double[][] DigitalToAnalog(double[][] digitalData)
        {
            double[][] result = new double[digitalData.Length][];
            for (int i = 0; i < digitalData.Length; i++)
                result[i] = DigitalToAnalog(digitalData[i]);
            return result;
        }

        public double[] DigitalToAnalog(short[] digitalData)
        {
            double[] result = new double[digitalData.Length];
            for (int i = 0; i < digitalData.Length; i++)
                result[i] = analogOffset + analogToDigitalGain * digitalData[i];
            return result;
        }

        public double[] DigitalToAnalog(double[] digitalData)
        {
            double[] result = new double[digitalData.Length];
            for (int i = 0; i < digitalData.Length; i++)
                result[i] = analogOffset + analogToDigitalGain * digitalData[i];
            return result;
        }

        /// <summary>
        /// Inverse of DigitalToAnalog, rounded to the nearest step: with the example constants, 0 V
        /// gives (0 + 1) / (2/4096) = 2048.
        /// </summary>
        public short AnalogToDigital(double analog)
        {
            return (short)(Math.Round((analog - analogOffset) / analogToDigitalGain));
        }

        /// <summary>
        /// Unlike the single-argument version, these overloads multiply the input by InvertedSignal
        /// before subtracting the offset.
        /// </summary>
        public void AnalogToDigital(double analog, out short digital)
        {
            digital = (short)(Math.Round((analog * meaRecInfo.InvertedSignal - analogOffset) / analogToDigitalGain));
        }

        public void AnalogToDigital(double analog, out double digital)
        {
            // Not rounded, so fractional steps are kept.
            digital = (analog * meaRecInfo.InvertedSignal - analogOffset) / analogToDigitalGain;
        }

        public double[][] GetRawNextAnalogData(ChCoord[] chCoordList, long numberOfFrames)
        {
            return GetRawAnalogData(chCoordList, currentFrame, numberOfFrames);
        }

        /// <summary>
        /// Clamps the read to the file end: 5000 recorded frames, offset 4900 and 200 requested
        /// gives 100 frames, and currentFrame becomes 5000.
        /// </summary>
        public double[][] GetRawAnalogData(ChCoord[] chCoords, long nFramesOffset, long nFrames)
        {
            if (nFramesOffset + nFrames > iSourceMea.GetRecNFrames(meaDevNumber))
            {
                nFrames = iSourceMea.GetRecNFrames(meaDevNumber) - nFramesOffset;
            }
            double[][] result = iSourceMea.GetRawAnalogData(meaDevNumber, chCoords, nFramesOffset, nFrames);
            currentFrame = nFramesOffset + nFrames;
            return result;
        }

        public short[][] GetRawNextDigitalData(ChCoord[] chCoords, long nFrames)
        {
            return GetRawDigitalData(chCoords, currentFrame, nFrames);
        }

        /// <summary>
        /// No clamping here; the range is passed to the source as given.
        /// </summary>
        public short[][] GetRawDigitalData(ChCoord[] chCoords, long nFramesOffset, long nFrames)
        {
            short[][] result = iSourceMea.GetRawDigitalData(meaDevNumber, chCoords, nFramesOffset, nFrames);
            currentFrame = nFramesOffset + nFrames;
            return result;
        }

        public byte[] GetRawNextDigitalDataBytes(ChCoord[] chCoords, long nFrames)
        {
            return GetRawDigitalDataBytes(chCoords, currentFrame, nFrames);
        }

        public byte[] GetRawDigitalDataBytes(ChCoord[] chCoords, long nFramesOffset, long nFrames)
        {
            byte[] result = iSourceMea.GetRawDigitalDataBytes(meaDevNumber, chCoords, nFramesOffset, nFrames);
            currentFrame = nFramesOffset + nFrames;
            return result;
        }

        /// <summary>
        /// Forwards to the source for this device's stream type.
        /// </summary>
        private long GetDiscontinuousStreamCharacteristicPeriod(StreamType streamType)
        {
            return iSourceMea.GetDiscontinuousStreamCharacteristicPeriod(meaDevNumber, streamType);
        }

        public Int32[] GetNDetectedSpikes(ChCoord[] chCoords)
        {
            return iSourceMea.GetNDetectedSpikes(meaDevNumber, chCoords);
        }

        /// <summary>
        /// The frame range is inclusive at the start and exclusive at the end, as the parameter
        /// names state and as passed to the source.
        /// </summary>
        public Int64[][] GetSpikes(ChCoord[] chCoords, long fromFrameInclusive, long toFrameExclusive)
        {
            return iSourceMea.GetSpikes(meaDevNumber, chCoords, fromFrameInclusive, toFrameExclusive);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the source at most once whatever disposing is, then drops it, so later file reads
        /// on this device fail.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (iSourceMea != null)
                {
                    iSourceMea.Close();
                    iSourceMea = null;
                }
                isDisposed = true;
            }
        }

        /// <summary>
        /// Raised after each consume cycle with the buffer's total enqueued frame count cast to
        /// Int32.
        /// </summary>
        public event EventHandler<LongProgressChangedEventArgs> AcquisitionProgressChanged;
    }
}
