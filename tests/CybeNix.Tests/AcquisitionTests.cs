/*
 * Tests for the acquisition layer, run without hardware. A LoopbackBoard records every serial
 * command, answers it from a replaceable reply function, and injects data chunks through the base
 * board's buffer path, so BioCam2 can be initialized, configured, started and stopped against it.
 * Chunks travel from the board through a DataTransferProtocol to a receiver that keeps the last
 * one. Other tests check frame-rate arithmetic, handler failures, calibration ending, closed-loop
 * remounting, receiver restarts, acquisition masks and board discovery.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.Devices;
using Xunit;

namespace CybeNix.Tests
{
    public class AcquisitionTests
    {
        /// <summary>
        /// A board whose serial link acknowledges every command, and whose data come from Acquire.
        /// </summary>
        class LoopbackBoard : AcqBoardBase
        {
            /// <summary>
            /// Bytes produced by Reply for each written command, waiting to be read;
            /// SerialFlushCore empties it.
            /// </summary>
            readonly Queue<byte> replies = new Queue<byte>();
            /// <summary>
            /// Every command written, in order, so tests can check what the device layer sent.
            /// </summary>
            public readonly List<byte[]> Commands = new List<byte[]>();
            public BcDataProtocol Protocol;
            /// <summary>
            /// By default any command is answered with the single ACK byte; a test may swap this,
            /// as the version test does, to return device data.
            /// </summary>
            public Func<byte[], byte[]> Reply = command => new[] { BcConst.Instance.Cmd_ACK_DONE };
            bool isOpen;

            public LoopbackBoard() : base(0) { }
            public override AcqBoardModel AcqBoardModel => AcqBoardModel.Unknown;
            public override bool IsOpen => isOpen;
            public override bool IsAvailable(int index) => true;
            /// <summary>
            /// Nothing to wait for: replies are queued during the write itself.
            /// </summary>
            public override void SerialWaitForMsgReady(int nBytes) { }
            /// <summary>
            /// Feeds a chunk through the base class's FillBuffer, the same path acquired data
            /// takes.
            /// </summary>
            public void Acquire(byte[] data) => FillBuffer(data);
            protected override void OpenCore(int index) => isOpen = true;
            protected override void StartCore() { }
            protected override void StopCore() { }
            protected override void CloseCore() => isOpen = false;
            /// <summary>
            /// Keeps the protocol the device layer set up, for comparison with the expected one.
            /// </summary>
            protected override void InitAcqCore(BcDataProtocol bcDataProtocol) => Protocol = bcDataProtocol;
            protected override void SerialInitCore(BcSerialPort bcSerialPort) { }
            protected override void SerialFlushCore() => replies.Clear();
            protected override string GetErrorCode(int status) => "";
            protected override void SerialWriteCore(params byte[] data)
            {
                Commands.Add(data);
                foreach (byte reply in Reply(data))
                    replies.Enqueue(reply);
            }
            /// <summary>
            /// Without a length, the read takes every queued reply byte.
            /// </summary>
            protected override void SerialReadCore(out byte[] data) => SerialReadCore(out data, replies.Count);
            protected override void SerialReadCore(out byte[] data, int maxLength)
            {
                // Reads at most maxLength bytes, fewer if fewer are queued; an empty queue gives
                // an empty array.
                data = new byte[Math.Min(maxLength, replies.Count)];
                for (int i = 0; i < data.Length; i++)
                    data[i] = replies.Dequeue();
            }
        }

        /// <summary>
        /// Receiver whose consume step does nothing, so receivedData still holds the last chunk
        /// delivered.
        /// </summary>
        class LastChunkReceiver : DataReceiver<byte>
        {
            public byte[] Last => receivedData;
            public override Action ConsumeCycleTarget() => () => { };
        }

        /// <summary>
        /// Exposes the protected frame-rate overload, returning the board rate first and the host
        /// rate second.
        /// </summary>
        class IdeaTimings : BioCamIdea
        {
            public double[] Rates(BcRoi[] rois, BcFrameRateDivider divider, int calIntervalFrames)
            {
                double bc, host;
                ComputeAcqFrameRate(rois, AcqSettings.DATA_CHUNK_MS, divider, calIntervalFrames, out bc, out host);
                return new[] { bc, host };
            }
        }

        /// <summary>
        /// Rows 1-2 of the second 16-column block.
        /// </summary>
        static Roi[] TwoRowsRoi => new[] { new Roi("r", Color.Empty, RecMode.Raw, MeaChip.CreateFullChsArray(1, 17, 2, 32)) };

        /// <summary>
        /// Checks chunk sizing, clock cycles per frame and rates for the full array, then for a
        /// two-row ROI.
        /// </summary>
        [Fact]
        public void FrameRate_FollowsRoiClockAndDivider()
        {
            // The full array at the long calibration interval gives the chip's full-frame rate.
            var settings = new AcqSettings();
            new BioCam2().ComputeAcqFrameRate(settings);
            Assert.Equal(ApsMeaChipInfo.SAMPLING_RATE_AT_FULL_FRAME, (int)Math.Round(settings.SamplingRate));
            // At the full-frame rate one data chunk holds 176 frames.
            Assert.Equal(176, settings.AcqDataChunkNFrames);

            var idea = new IdeaTimings();
            var fullArray = settings.ComputeBcRoi();
            Assert.Equal(10311, idea.GetFpgaClockCyclesPerFrame(fullArray));
            var rates = idea.Rates(fullArray, BcFrameRateDivider.Divider1, 2909);
            // Board and host rates differ by 40 at this calibration interval; the host rate is the
            // lower.
            Assert.Equal(7062.058, rates[0], 3);
            Assert.Equal(7022.058, rates[1], 3);
            // Divider 2 halves the board rate: 7062.058 / 2 = 3531.029.
            Assert.Equal(3531.029, idea.Rates(fullArray, BcFrameRateDivider.Divider2, 2909)[0], 3);

            settings.Roi = TwoRowsRoi;
            settings.CalibrationInterval = CalibrationInterval.Short;
            idea.ComputeAcqFrameRate(settings);
            // Rows 1-2 of columns 17-32 become zero-based rows 0-1 of column block 1.
            Assert.Equal(new[] { new BcRoi { startRow = 0, stopRow = 1, startCol = 1, stopCol = 1 } }, settings.ComputeBcRoi());
            Assert.Equal(175550.2, settings.SamplingRate, 1);
            // Five ROIs are more than the clock computation accepts.
            Assert.Throws<ArgumentException>(() => idea.GetFpgaClockCyclesPerFrame(new BcRoi[5]));
        }

        [Fact]
        public void BioCam_SetsTheDataProtocolAndSendsTheAcquiredChunks()
        {
            var board = new LoopbackBoard();
            board.Open();
            var bioCam = new BioCam2();
            // Version 2.0 is accepted; the next line shows 1.5 is refused with an exception rather
            // than false.
            Assert.True(bioCam.Initialize(board, new BioCamVersion(new Version(2, 0), new Version(1, 0, 0, 0))));
            Assert.Throws<BioCamVersionException>(() => bioCam.Initialize(board, new BioCamVersion(new Version(1, 5), new Version(1, 0, 0, 0))));

            var settings = new AcqSettings { Roi = TwoRowsRoi };
            bioCam.SetAcqSettings(settings);
            // A frame holds one sample of each of the 32 channels, a chunk the frames of 25 ms.
            int nFrames = settings.AcqDataChunkNFrames;
            // A chunk is 4390 frames, so with 32 channels of 2 bytes it is 4390 * 32 * 2 = 280960
            // bytes.
            Assert.Equal(4390, nFrames);
            Assert.Equal(new BcDataProtocol(true, true, 32, (ushort)nFrames), board.Protocol);
            Assert.Equal(nFrames * 32 * 2, bioCam.DataChunkLength);
            // The ROI goes as start and stop, each block << 6 | row.
            board.TakeLock();
            try
            {
                // Start is block 1, row 0: 1 << 6 | 0 = 64; stop is block 1, row 1: 65.
                Assert.Contains(board.Commands, c => c.SequenceEqual(new byte[] { BcConst.Instance.Cmd_SETROI, 64, 65 }));
            }
            finally
            {
                board.ReleaseLock();
            }

            var receiver = new LastChunkReceiver();
            var protocol = new DataTransferProtocol<byte>(CancellationToken.None, false, bioCam.DataChunkLength);
            protocol.AddTarget(receiver);
            ((IBioCam)bioCam).DataSendingOn(protocol, null);
            long chunkIndex = -1;
            bioCam.DataAcquired += (s, e) => chunkIndex = e.DataChunkIndex;
            // Bytes 0 to 255 repeating, so a chunk arriving shifted or reordered fails the
            // equality check.
            var chunk = Enumerable.Range(0, bioCam.DataChunkLength).Select(i => (byte)i).ToArray();
            // Two runs show that a second Start after Stop still delivers, with chunk numbering
            // back at 0.
            for (int run = 0; run < 2; run++)
            {
                Assert.True(bioCam.Start());
                board.Acquire(chunk);
                var watch = Stopwatch.StartNew();
                // Polls for up to 5 seconds until chunk 0 is reported.
                while (chunkIndex != 0 && watch.ElapsedMilliseconds < 5000)
                    Thread.Sleep(10);
                Assert.True(bioCam.Stop());
                Assert.Equal(0, chunkIndex);
                Assert.Equal(chunk, receiver.Last);
                // Reset so the next run waits for its own chunk.
                chunkIndex = -1;
            }
            bioCam.Close();
        }

        [Fact]
        public void BioCam_ReadsTheBoardsVersionHighByteFirst()
        {
            var board = new LoopbackBoard();
            // Version replies begin with two bytes the reader skips; the firmware bytes 0,1 and
            // 1,44 read high byte first give 1 and 1 * 256 + 44 = 300.
            board.Reply = command =>
                command.SequenceEqual(BcConst.Imm_GET_HW_VERSION) ? new byte[] { (byte)'2', (byte)'3', 2, 0 } :
                command.SequenceEqual(BcConst.Imm_GET_FW_VERSION) ? new byte[] { (byte)'2', (byte)'3', 0, 1, 1, 44, 0, 0, 0, 0 } :
                new[] { BcConst.Instance.Cmd_ACK_DONE };
            board.Open();
            var bioCam = new BioCam2();
            Assert.True(bioCam.Initialize(board));
            Assert.Equal(new Version(1, 300, 0, 0), bioCam.BioCamVersion.Firmware);
            bioCam.Close();
        }

        /// <summary>
        /// A throwing DataAcquired handler must surface on Stop exactly once: the second Stop does
        /// not throw.
        /// </summary>
        [Fact]
        public void Board_AHandlerFailureIsReportedOnce_AndTheBoardStops()
        {
            var board = new LoopbackBoard();
            board.Open();
            // One channel and one frame per chunk, so 2 bytes form a whole chunk.
            board.InitAcq(new BcDataProtocol(true, true, 1, 1));
            var handled = new ManualResetEventSlim();
            board.DataAcquired += (s, e) => { handled.Set(); throw new InvalidOperationException("handler"); };
            board.Start();
            // Exactly one chunk, enough to run the handler once.
            board.Acquire(new byte[2]);
            Assert.True(handled.Wait(5000));
            // The handler's exception comes back wrapped in an AggregateException.
            Assert.Throws<AggregateException>(() => board.Stop());
            board.Stop();
        }

        /// <summary>
        /// The calibration-completed event must still fire when acquisition stops before
        /// calibration finishes on its own.
        /// </summary>
        [Fact]
        public void Calibration_EndsWhenTheAcquisitionStops()
        {
            var board = new LoopbackBoard();
            board.Open();
            var bioCam = new BioCam2();
            Assert.True(bioCam.Initialize(board, new BioCamVersion(new Version(2, 0), new Version(1, 0, 0, 0))));
            bioCam.SetAcqSettings(new AcqSettings { Roi = TwoRowsRoi });
            var completed = new ManualResetEventSlim();
            bioCam.ReferenceOffsetCalibrationCompleted += (s, e) => completed.Set();
            Assert.True(bioCam.Start());
            bioCam.StartReferenceOffsetCalibration();
            var watch = Stopwatch.StartNew();
            // Waits until the offset reaches -3 or 5 seconds pass, then a bit longer, before
            // stopping.
            while (bioCam.ReferenceOffset < -3 && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
            Thread.Sleep(50);
            Assert.True(bioCam.Stop());
            Assert.True(completed.Wait(5000));
            bioCam.Close();
        }

        /// <summary>
        /// Remounting with more buffers must size the server for 8, so 8 chunks make one iteration.
        /// </summary>
        [Fact]
        public void ClosedLoop_MountedAgainWithMoreBuffers_TakesEveryChunk()
        {
            var settings = new AcqSettings { Roi = TwoRowsRoi };
            new BioCam2().ComputeAcqFrameRate(settings);
            settings.EnableClosedLoopMode = true;
            settings.ClosedLoopNBuffers = 2;
            var server = new ClosedLoopServer();
            server.Mount(settings);
            settings.ClosedLoopNBuffers = 8;
            server.Mount(settings);
            // Chunk length comes from the settings computed above for the two-row ROI.
            var chunk = new byte[settings.AcqDataChunkLength];
            for (int i = 0; i < 8; i++)
                server.SendData(i, chunk);
            Assert.Equal(1, server.ClosedLoopStatus.IterationSoFar);
            server.Unmount();
        }

        /// <summary>
        /// Starting the same receiver on a second protocol must end the first loop without
        /// cancellation; cancelling then ends the second.
        /// </summary>
        [Fact]
        public void DataReceiver_StartedAgainWhileReceiving_EndsTheFirstLoop()
        {
            var cancel = new CancellationTokenSource();
            var receiver = new LastChunkReceiver();
            var first = new DataTransferProtocol<byte>(cancel.Token, false, 4);
            var second = new DataTransferProtocol<byte>(cancel.Token, false, 4);
            first.AddTarget(receiver);
            second.AddTarget(receiver);
            var started = new[] { new AutoResetEvent(false), new AutoResetEvent(false) };
            var loop1 = new Thread(() => receiver.StartDataReceiving(started[0], first)) { IsBackground = true };
            loop1.Start();
            Assert.True(started[0].WaitOne(5000));
            var loop2 = new Thread(() => receiver.StartDataReceiving(started[1], second)) { IsBackground = true };
            loop2.Start();
            Assert.True(started[1].WaitOne(5000));
            // The first loop ends with no cancellation, only because the second started.
            Assert.True(loop1.Join(5000));
            cancel.Cancel();
            Assert.True(loop2.Join(5000));
        }

        [Fact]
        public void Protocol_AReceiverRemovedWhileTheSenderWaitsForIt_ReleasesTheSender()
        {
            // Created with the flag that makes a send wait for its receiver's read.
            var protocol = new DataTransferProtocol<byte>(CancellationToken.None, true, 4);
            var receiver = new LastChunkReceiver();
            protocol.AddTarget(receiver);
            // The first send goes at once; the next waits for the receiver's read.
            protocol.RequestToSend();
            var sender = new Thread(protocol.RequestToSend) { IsBackground = true };
            sender.Start();
            // Still blocked after 200 ms, since the receiver has not read the first send.
            Assert.False(sender.Join(200));
            // Removing the receiver must release the waiting sender.
            protocol.RemoveTarget(receiver);
            Assert.True(sender.Join(5000));
            // With no receiver left, a send goes at once.
            protocol.RequestToSend();
        }

        /// <summary>
        /// Twelve samples 100 to 111 form 3 frames of 8 bytes; sections at byte offsets 2 and 6
        /// keep channels 1 and 3.
        /// </summary>
        [Fact]
        public void MeaAcqMask_TakesTheMaskedSectionsOfEachFrame()
        {
            // Frames of four 16-bit channels; the mask keeps channels 1 and 3.
            short[] samples = Enumerable.Range(0, 12).Select(i => (short)(100 + i)).ToArray();
            var data = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, data, 0, data.Length);
            var mask = new MeaAcqMask
            {
                NBytesAcqFrame = 8,
                MaskSections = new[]
                {
                    new MeaAcqMask.MaskSection { StartBytesOffset = 2, LengthBytes = 2 },
                    new MeaAcqMask.MaskSection { StartBytesOffset = 6, LengthBytes = 2 },
                },
            };
            // Frames 1 and 2: channels 1 and 3 give 105, 107, then 109, 111.
            Assert.Equal(new short[] { 105, 107, 109, 111 }, mask.GetMaskedInt16(data, 1, 2));
            // Frame 0 alone: bytes 2-3 followed by bytes 6-7.
            Assert.Equal(data.Skip(2).Take(2).Concat(data.Skip(6).Take(2)), mask.GetMaskedBytes(data, 0, 1));
            mask.NoMaskNeeded = true;
            // With no mask needed, frame 2 is returned whole: 108 to 111.
            Assert.Equal(samples.Skip(8), mask.GetMaskedInt16(data, 2, 1));
        }

        /// <summary>
        /// Activation finds zero boards and raises no device or board events.
        /// </summary>
        [Fact]
        public void Discovery_WithoutBoardDriversFindsNoBoard()
        {
            int nEvents = 0;
            EventHandler<BioCamDiscoverer.DeviceStatusChangedEventArgs> onDevice = (s, e) => nEvents++;
            EventHandler<BioCamDiscoverer.AcqBoardConfigurationChangeEventArgs> onBoard = (s, e) => nEvents++;
            BioCamDiscoverer.DeviceStatusChanged += onDevice;
            BioCamDiscoverer.AcqBoardConfigurationChanged += onBoard;
            // The discoverer's events are static, so the handlers are removed in finally to keep
            // them out of other tests.
            try
            {
                BioCamDiscoverer.Activate();
                Assert.Equal(0, BioCamDiscoverer.NAvailableBoards);
                Assert.Equal(0, BioCamDiscoverer.NMountedBoards);
                Assert.Empty(BioCamDiscoverer.AcqBoardInfo);
                Assert.Equal(0, nEvents);
            }
            finally
            {
                BioCamDiscoverer.DeviceStatusChanged -= onDevice;
                BioCamDiscoverer.AcqBoardConfigurationChanged -= onBoard;
            }
        }
    }
}
