using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CybeNix.Common;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.Devices;
using CybeNix.Diagnostic;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Base of the BioCAM devices. A BioCAM is driven through the serial link of its acquisition
    /// board with the commands of <typeparamref name="TConst"/>, each acknowledged by the device,
    /// and the data chunks the board acquires are sent on to the data transfer protocol.
    /// </summary>
    public abstract class BioCamBase<TConst> : DataSender<byte>, IBioCam where TConst : BcConst, new()
    {
        #region Constants
        /// <summary>
        /// Milliseconds between two checks of the connection, the BioChip and its temperature.
        /// </summary>
        const int MONITOR_PERIOD_MS = 1000;

        /// <summary>
        /// Number of temperature readings kept, the latest first.
        /// </summary>
        const int TEMP_HISTORY_LENGTH = 10;
        #endregion

        #region Fields
        protected readonly TConst bcConst = new TConst();
        protected BioCamVersion bioCamVersion;
        protected AcqSettings acqSettings;
        protected IAcqBoard acqBoard;

        BcDataProtocol bcDataProtocol;
        Scheduler scheduler;
        readonly ClosedLoopServer closedLoopServer = new ClosedLoopServer();
        readonly BioChipCalibrator bioChipCalibrator = new BioChipCalibrator();
        Timer monitorTimer;
        int isMonitoring;
        bool isConnected;
        bool isChipMounted;
        bool isChipTagValid;
        bool isAcquiring;
        bool isAutocalibrating;
        ApsTag chipTag = ApsTag.Empty;
        double referenceOffset;
        readonly List<double> tempHistory = new List<double>();
        #endregion

        #region Constructor
        protected BioCamBase()
        {
            closedLoopServer.ClosedLoopStatusChanged += (s, e) => OnClosedLoopStatusChanged(e);
            bioChipCalibrator.AvgSaturationChanged += (s, e) => OnBioChipAvgSaturationChanged(e);
            bioChipCalibrator.CalibrationCompleted += (s, e) =>
            {
                isAutocalibrating = false;
                OnReferenceOffsetCalibrationCompleted(e);
            };
        }
        #endregion

        #region Properties
        public IAcqBoard AcqBoard { get { return acqBoard; } }

        public BioCamVersion BioCamVersion { get { return bioCamVersion; } }

        public int BitDepth { get { return ChSampleLength * 8; } }

        public int ChSampleLength { get { return acqBoard == null ? ApsMeaChipInfo.NBYTES_SAMPLE : acqBoard.ChSampleLength; } }

        public int DataChunkLength { get { return acqBoard == null ? 0 : acqBoard.DataChunkLength; } }

        /// <summary>
        /// -1 until acquisition settings are set.
        /// </summary>
        public int DataChunkNFrames { get { return acqSettings == null ? -1 : bcDataProtocol.NFramesPerBuffer; } }

        public bool IsConnected { get { return isConnected; } }

        public bool IsChipMounted { get { return isChipMounted; } }

        public bool IsChipTagValid { get { return isChipTagValid; } }

        /// <summary>
        /// When false, the commands sent to the BioCAM are not logged.
        /// </summary>
        public bool IsMsgLoggingEnabled { get; set; }

        /// <summary>
        /// True from a started reference offset calibration until it completes or is stopped.
        /// </summary>
        public bool IsAutocalibrating { get { return isAutocalibrating; } }

        public ClosedLoopServer.Status ClosedLoopStatus { get { return closedLoopServer.ClosedLoopStatus; } }

        public double ReferenceOffset { get { return referenceOffset; } }

        /// <summary>
        /// Serial port settings of the BioCAM link.
        /// </summary>
        public virtual BcSerialPort BcSerialPort
        {
            get { return BcSerialPort.DefaultHighSpeed; }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Reads the BioCAM version over the board's serial link, then initializes the BioCAM.
        /// </summary>
        public bool Initialize(IAcqBoard acqBoard)
        {
            BioCamVersion version;
            if (!BoardVersionReader.TryReadBoardVersion(acqBoard, BcSerialPort, out version))
                return false;
            return Initialize(acqBoard, version);
        }

        /// <summary>
        /// Returns whether the BioCAM answers. Throws <see cref="BioCamVersionException"/> for a
        /// hardware version this class does not drive.
        /// </summary>
        public bool Initialize(IAcqBoard acqBoard, BioCamVersion bioCamVersion)
        {
            if (!CheckHardwareVersion(bioCamVersion))
                throw new BioCamVersionException(bioCamVersion + " is not supported by " + GetType().Name + ".");
            Close();

            this.acqBoard = acqBoard;
            this.bioCamVersion = bioCamVersion;
            if (!acqBoard.IsSerialInitialized || acqBoard.BcSerialPort != BcSerialPort)
                acqBoard.SerialInit(BcSerialPort);

            acqBoard.DataAcquired += OnAcqBoardDataAcquired;
            acqBoard.AcqBufferCritical += OnAcqBoardBufferCritical;
            acqBoard.DataAcquisitionLoss += OnAcqBoardDataAcquisitionLoss;
            acqBoard.DataAcquisitionError += OnAcqBoardDataAcquisitionError;
            acqBoard.UpdatingSettings += OnAcqBoardUpdatingSettings;

            isConnected = BcSendAndCheckCommand(bcConst.Cmd_CHK_CONNECTION);
            bioChipCalibrator.Initialize(this);
            double uncalVTemp;
            UpdateBioChipStatus(isConnected && IsBioChipMounted(out uncalVTemp));

            monitorTimer = new Timer(MonitorBioCam, null, MONITOR_PERIOD_MS, MONITOR_PERIOD_MS);
            Logger.Log(LoggingEventType.Information, bioCamVersion + (isConnected ? " connected." : " not answering."), GetType().Name);
            return isConnected;
        }

        public bool Reinitialize()
        {
            var board = acqBoard;
            Close();
            return board != null && Initialize(board);
        }

        /// <summary>
        /// Returns true when the hardware version is one this class drives.
        /// </summary>
        public abstract bool CheckHardwareVersion(BioCamVersion bioCamVersion);

        /// <summary>
        /// Stops monitoring and acquisition and detaches from the board, which stays open.
        /// </summary>
        public void Close()
        {
            if (monitorTimer == null)
                return;
            monitorTimer.Dispose();
            monitorTimer = null;

            Stop();
            bioChipCalibrator.Disable();
            closedLoopServer.Unmount();

            acqBoard.DataAcquired -= OnAcqBoardDataAcquired;
            acqBoard.AcqBufferCritical -= OnAcqBoardBufferCritical;
            acqBoard.DataAcquisitionLoss -= OnAcqBoardDataAcquisitionLoss;
            acqBoard.DataAcquisitionError -= OnAcqBoardDataAcquisitionError;
            acqBoard.UpdatingSettings -= OnAcqBoardUpdatingSettings;
            isConnected = false;
        }

        /// <summary>
        /// Clears the BioCAM's serial buffers.
        /// </summary>
        public bool Reset()
        {
            return RunLocked(() =>
            {
                BoardVersionReader.ResetSerial(acqBoard, BcSerialPort);
                return true;
            });
        }

        /// <summary>
        /// Functions are carried by commands that the device acknowledges, so a firmware that
        /// answers no version request (see <see cref="BioCamIdea.SetLegacyNoAckFirmware"/>) has
        /// only the legacy trigger.
        /// </summary>
        public virtual bool DoesSupportFunc(BioCamFunc bioCamFunc)
        {
            bool isLegacyNoAck = BioCamVersion.IsEmpty(bioCamVersion);
            if (bioCamFunc == BioCamFunc.LegacyNoAckFirmwareTrigger_noAckHardwareV1)
                return isLegacyNoAck;
            return !isLegacyNoAck;
        }
        #endregion

        #region Acquisition settings
        /// <summary>
        /// Sends the settings to the BioCAM and prepares the board for their data chunks. Throws
        /// <see cref="AcqBoardException"/> when the BioCAM refuses them.
        /// </summary>
        public void SetAcqSettings(AcqSettings acqSettings)
        {
            this.acqSettings = acqSettings;
            ComputeAcqFrameRate(acqSettings);
            var rois = acqSettings.ComputeBcRoi();
            int calIntervalFrames = GetCalIntervalFrames(rois, acqSettings.CalibrationIntervalMs);
            short systemCh = ChIdx.FromApsCh(acqSettings.SystemChOutput).ToInt16();

            // A ROI goes in two bytes, start and stop: the 16-column block in the top two bits and
            // the row in the low six.
            bool done = RunLocked(() =>
                BcResetRoi() &&
                rois.All(r => BcSendAndCheckCommand(bcConst.Cmd_SETROI,
                    (byte)((r.startCol << 6) + r.startRow), (byte)((r.stopCol << 6) + r.stopRow))) &&
                BcSendAndCheckCommand(bcConst.Cmd_CALIBRATE_ADDR, (byte)(calIntervalFrames >> 8), (byte)calIntervalFrames) &&
                BcSendAndCheckCommand(bcConst.Cmd_SETGAIN_ADDR, GetGainMsg(acqSettings.GainAmplifier)) &&
                BcSendAndCheckCommand(bcConst.Cmd_TRIM_ADDR, bcConst.Msg_TRIM_PIX_DEFAULT) &&
                BcSetSystemChOutput(systemCh) &&
                BcSetFilterParams(acqSettings.HpCutOffFrequency ?? 0, acqSettings.unstored.bcSamplingRate) &&
                BcSetAnalogIO(acqSettings));
            if (!done)
                throw new AcqBoardException("The BioCAM did not accept the acquisition settings.");

            // One frame holds one sample of every acquired channel, and one chunk the frames of
            // AcqDataChunkMs; firmwares skipping samples on calibration mark the valid ones (DVAL).
            bcDataProtocol = new BcDataProtocol(
                DoesSupportFunc(BioCamFunc.LineScanAcqMode),
                DoesSupportFunc(BioCamFunc.SkipSamplesOnCalibration),
                (ushort)acqSettings.AcqChsCount,
                (ushort)acqSettings.AcqDataChunkNFrames);
            acqBoard.InitAcq(bcDataProtocol);
            closedLoopServer.Mount(acqSettings);
        }

        public bool SetAcqSettingsOnline(AcqSettingsOnline acqSettingsOnline)
        {
            return RunLocked(() =>
                (!DoesSupportFunc(BioCamFunc.FixedReferenceOffsetOnOff) ||
                 BcSendAndCheckCommand(acqSettingsOnline.IsAluminumChip ? bcConst.Cmd_REF_OFFSET_ON : bcConst.Cmd_REF_OFFSET_OFF)) &&
                BcSendAndCheckCommand(acqSettingsOnline.TestMode ? bcConst.Cmd_CHIP_TEST_MODE_ON : bcConst.Cmd_CHIP_TEST_MODE_OFF));
        }

        /// <summary>
        /// Sets the BC and host sampling rates of the settings from their ROIs, calibration
        /// interval and frame rate divider.
        /// </summary>
        public void ComputeAcqFrameRate(AcqSettings acqSettings)
        {
            var rois = acqSettings.ComputeBcRoi();
            double bcFrameRate, hostFrameRate;
            ComputeAcqFrameRate(rois, acqSettings.AcqDataChunkMs, acqSettings.FrameRateDivider,
                GetCalIntervalFrames(rois, acqSettings.CalibrationIntervalMs), out bcFrameRate, out hostFrameRate);
            acqSettings.SetSamplingRates(bcFrameRate, hostFrameRate);
        }

        /// <summary>
        /// A calibration interval costs its frames' readout plus 308 cycles per frame and 3297
        /// more; the host gets one frame less per data chunk.
        /// </summary>
        protected virtual void ComputeAcqFrameRate(BcRoi[] rois, double acqDataChunkMs, BcFrameRateDivider frameRateDivider, int calIntervalFrames, out double bcFrameRate, out double hostFrameRate)
        {
            double cyclesForCalibration = (double)(GetFpgaClockCyclesPerFrame(rois) + 308) * calIntervalFrames + 3297;
            bcFrameRate = calIntervalFrames * (double)GetFpgaClockFrequency() / cyclesForCalibration / (int)frameRateDivider;
            hostFrameRate = bcFrameRate - 1.0e3 / acqDataChunkMs;
        }

        public virtual int GetFpgaClockFrequency()
        {
            return 75 * 1000000;
        }

        /// <summary>
        /// Each ROI costs 3 cycles plus, per row, 35 cycles per 16-column block and 21 more; every
        /// frame adds 4.
        /// </summary>
        public virtual int GetFpgaClockCyclesPerFrame(BcRoi[] rois)
        {
            int cycles = 0;
            foreach (var roi in rois)
                cycles += (roi.stopRow - roi.startRow + 1) * ((roi.stopCol - roi.startCol + 1) * 35 + 21) + 3;
            return cycles + 4;
        }

        /// <summary>
        /// Whole frames the FPGA scans within one calibration interval.
        /// </summary>
        int GetCalIntervalFrames(BcRoi[] rois, float calibrationIntervalMs)
        {
            return (int)(GetFpgaClockFrequency() / GetFpgaClockCyclesPerFrame(rois) * (calibrationIntervalMs / 1000.0));
        }

        byte GetGainMsg(BcGainAmplifier gainAmplifier)
        {
            switch (gainAmplifier)
            {
                case BcGainAmplifier.Gain4: return bcConst.Msg_GAIN_4;
                case BcGainAmplifier.Gain8: return bcConst.Msg_GAIN_8;
                case BcGainAmplifier.Gain16: return bcConst.Msg_GAIN_16;
                default: return bcConst.Msg_GAIN_1;
            }
        }

        protected virtual bool BcResetRoi()
        {
            return BcSendAndCheckCommand(bcConst.Cmd_RESETROI);
        }

        /// <summary>
        /// chAddress -1 switches the system channel output off.
        /// </summary>
        protected virtual bool BcSetSystemChOutput(int chAddress)
        {
            if (chAddress == -1)
                return BcSendAndCheckCommand(bcConst.Cmd_SYS_CHANNEL_OFF);
            return BcSendAndCheckCommand(bcConst.Cmd_SET_SYS_CHANNEL, (byte)(chAddress >> 8), (byte)chAddress);
        }

        /// <summary>
        /// Without a cut-off frequency the BioCAM sends raw data; otherwise it filters with a
        /// first-order Butterworth high pass, whose coefficients go in 16-bit fixed point, high
        /// byte first: a1, b0 and b1 scaled by 32768, b1 and a1 over (b1 - a1 * b0) by 8.
        /// </summary>
        protected virtual bool BcSetFilterParams(double hpCutOffFrequency, double bcFrameRate)
        {
            if (acqSettings.HpCutOffFrequency == null)
                return BcSendAndCheckCommand(bcConst.Cmd_SET_RAW_MODE);

            double k = Math.Tan(Math.PI * hpCutOffFrequency / bcFrameRate);
            double b0 = 1 / (1 + k);
            double b1 = -b0;
            double a1 = (k - 1) / (k + 1);
            double d = b1 - a1 * b0;
            var coefficients = new[]
            {
                Tuple.Create(bcConst.Cmd_SET_HP_COEF_A1, a1 * 32768.0),
                Tuple.Create(bcConst.Cmd_SET_HP_COEF_B0, b0 * 32768.0),
                Tuple.Create(bcConst.Cmd_SET_HP_COEF_B1, b1 * 32768.0),
                Tuple.Create(bcConst.Cmd_SET_HP_COEF_D1, b1 / d * 8.0),
                Tuple.Create(bcConst.Cmd_SET_HP_COEF_D2, a1 / d * 8.0),
            };
            return coefficients.All(c =>
                {
                    var value = (short)Math.Round(c.Item2);
                    return BcSendAndCheckCommand(c.Item1, (byte)(value >> 8), (byte)value);
                }) &&
                BcSendAndCheckCommand(bcConst.Cmd_SET_FILTER_MODE);
        }

        /// <summary>
        /// Resets the analog I/O and sets it for the mode; the input and trigger modes also route
        /// the analog I/O system channel, when the BioCAM has one.
        /// </summary>
        bool BcSetAnalogIO(AcqSettings acqSettings)
        {
            if (!DoesSupportFunc(BioCamFunc.AnalogIO))
                return true;
            var mode = acqSettings.AnalogIOMode;
            if (!BcSendAndCheckCommand(bcConst.Cmd_RESET_ANALOG_IO))
                return false;

            bool done = true;
            switch (mode)
            {
                case AnalogIOMode.AnalogInput:
                    done = BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_CHANNEL_INPUT);
                    break;
                case AnalogIOMode.Stimulation:
                    done = BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_STIM_CHANNEL, ChIdx.FromApsStimCh(acqSettings.AnalogIOChStim).ToByte());
                    break;
                case AnalogIOMode.CalibrationTrigger:
                    var delay = (short)acqSettings.AnalogIOTriggerDelay;
                    done = BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_TRIG_DELAY, (byte)(delay >> 8), (byte)delay) &&
                        BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_TRIG_ON);
                    break;
                case AnalogIOMode.ChannelOutput:
                    var outputCh = ChIdx.FromApsCh(acqSettings.AnalogIOChOutput).ToInt16();
                    done = BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_CHANNEL_OUTPUT, (byte)(outputCh >> 8), (byte)outputCh);
                    break;
            }

            if (!done || mode == AnalogIOMode.Off || mode.IsChannelOutput() || !DoesSupportFunc(BioCamFunc.AnalogIOWithDedicatedSysChannelOutput))
                return done;
            var systemCh = ChIdx.FromApsCh(acqSettings.AnalogIOSystemChOutput).ToInt16();
            if (systemCh == -1)
                return BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_SYS_CH_OFF);
            return BcSendAndCheckCommand(bcConst.Cmd_SET_ANALOG_IO_SYS_CH_ON, (byte)(systemCh >> 8), (byte)systemCh);
        }
        #endregion

        #region Acquisition
        /// <summary>
        /// Starts the board before the BioCAM, so that no chunk is lost.
        /// </summary>
        public bool Start()
        {
            if (acqSettings == null || isAcquiring)
                return false;
            try
            {
                closedLoopServer.Reinit();
                acqBoard.Start();
            }
            catch (AcqBoardException e)
            {
                AppMessagesManager.Instance.AddException(e);
                return false;
            }
            if (!BcSendAndCheckCommand(bcConst.Cmd_START_ADDR))
            {
                acqBoard.Stop();
                return false;
            }
            isAcquiring = true;
            if (DoesSupportFunc(BioCamFunc.ProgrammableReferenceOffset))
                bioChipCalibrator.Enable();
            return true;
        }

        public bool Stop()
        {
            if (!isAcquiring)
                return true;
            isAcquiring = false;
            bioChipCalibrator.Disable();
            bool stopped = BcSendAndCheckCommand(bcConst.Cmd_STOP_ADDR);
            acqBoard.Stop();
            closedLoopServer.Pause();
            return stopped;
        }

        /// <summary>
        /// Keeps the scheduler, so that each chunk is sent within a cycle of the scheduled
        /// workers.
        /// </summary>
        void IDataSender<byte>.DataSendingOn(DataTransferProtocol<byte> dtProtocol, Scheduler scheduler)
        {
            this.scheduler = scheduler;
            DataSendingOn(dtProtocol, scheduler);
        }

        /// <summary>
        /// Runs on the board's consumer thread for every chunk: the closed loop and the
        /// calibrator get it, and it is sent on while data sending is on.
        /// </summary>
        void OnAcqBoardDataAcquired(object sender, DataAcquiredEventArgs e)
        {
            closedLoopServer.SendData(e.DataChunkIndex, e.Data);
            bioChipCalibrator.SendData(e.Data);
            if (IsDataSendingOn)
            {
                var cycleScheduler = scheduler;
                if (cycleScheduler != null)
                    cycleScheduler.RequestToStart(SWorker);
                try
                {
                    SendData(e.Data);
                }
                finally
                {
                    if (cycleScheduler != null)
                        cycleScheduler.SignalCompletion(SWorker);
                }
            }
            OnDataAcquired(e);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Sends a command and returns the bytes that follow; with msgLength -1 all the bytes
        /// available are returned.
        /// </summary>
        public bool SendCommandAndGetReply(byte[] cmd, out byte[] msg, int msgLength = -1)
        {
            byte[] reply = new byte[0];
            bool done = RunLocked(() =>
            {
                BcSendCommand(cmd);
                BcWaitOnCommand(cmd.Length, Math.Max(msgLength, 0));
                if (msgLength >= 0)
                    return BcReadMessage(msgLength, out reply);
                acqBoard.SerialRead(out reply);
                return reply.Length > 0;
            });
            msg = reply;
            return done;
        }

        public bool SendCommand(params byte[] cmd)
        {
            return BcSendAndCheckCommand(cmd);
        }

        public bool TakeLock()
        {
            return acqBoard != null && acqBoard.TakeLock();
        }

        public void ReleaseLock()
        {
            acqBoard.ReleaseLock();
        }

        protected virtual void BcSendCommand(params byte[] cmd)
        {
            acqBoard.SerialWrite(cmd);
            if (IsMsgLoggingEnabled)
                Logger.Log(LoggingEventType.Information, "Command sent - " + cmd.DescribeBytes(), GetType().Name);
        }

        /// <summary>
        /// Waits for the time the command and a reply of msgLength bytes take on the serial link.
        /// </summary>
        protected virtual void BcWaitOnCommand(int cmdLength, int msgLength = 0)
        {
            acqBoard.SerialWaitForMsgReady(cmdLength + msgLength);
        }

        protected virtual bool BcCheckCommandAck()
        {
            return BcWaitForAck(bcConst.Var_MSG_TIMEOUT, CancellationToken.None);
        }

        protected bool BcSendAndCheckCommand(params byte[] cmd)
        {
            return RunLocked(() =>
            {
                BcSendCommand(cmd);
                BcWaitOnCommand(cmd.Length);
                return BcCheckCommandAck();
            });
        }

        /// <summary>
        /// The acknowledgement comes first, then the msgLength bytes of the message.
        /// </summary>
        protected bool BcSendAndCheckCommandAndGetMessage(byte[] cmd, out byte[] msg, int msgLength)
        {
            byte[] reply = new byte[0];
            bool done = RunLocked(() =>
            {
                BcSendCommand(cmd);
                BcWaitOnCommand(cmd.Length, msgLength);
                return BcCheckCommandAck() && BcReadMessage(msgLength, out reply);
            });
            msg = reply;
            return done;
        }

        /// <summary>
        /// Reads until the device acknowledges (ACK_DONE; ACK_DOING means it is still working),
        /// answers anything else, or the timeout passes.
        /// </summary>
        bool BcWaitForAck(int msTimeout, CancellationToken cancel)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds <= msTimeout && !cancel.IsCancellationRequested)
            {
                byte[] ack;
                acqBoard.SerialRead(out ack, 1);
                if (ack.Length == 0)
                    Thread.Sleep(1);
                foreach (var b in ack)
                {
                    if (b == bcConst.Cmd_ACK_DONE)
                        return true;
                    if (b != bcConst.Cmd_ACK_DOING)
                    {
                        Logger.Log(LoggingEventType.Warning, "BioCAM command refused - " + ack.DescribeBytes(), GetType().Name);
                        return false;
                    }
                }
            }
            Logger.Log(LoggingEventType.Warning, "BioCAM command not acknowledged.", GetType().Name);
            return false;
        }

        bool BcReadMessage(int msgLength, out byte[] msg)
        {
            var received = new List<byte>(msgLength);
            var watch = Stopwatch.StartNew();
            while (received.Count < msgLength && watch.ElapsedMilliseconds <= bcConst.Var_MSG_TIMEOUT)
            {
                byte[] data;
                acqBoard.SerialRead(out data, msgLength - received.Count);
                if (data.Length == 0)
                    Thread.Sleep(1);
                received.AddRange(data);
            }
            msg = received.ToArray();
            return msg.Length == msgLength;
        }

        /// <summary>
        /// Runs a command sequence holding the lock; a board failure fails the sequence.
        /// </summary>
        bool RunLocked(Func<bool> commands)
        {
            if (!TakeLock())
                return false;
            try
            {
                return commands();
            }
            catch (AcqBoardException e)
            {
                Logger.Log(LoggingEventType.Warning, e.Message, GetType().Name);
                return false;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public bool EraseFirmware(CancellationToken cancel)
        {
            return RunLocked(() =>
            {
                var cmd = bcConst.Cmd_ERASE_FIRMWARE;
                BcSendCommand(cmd);
                BcWaitOnCommand(cmd.Length);
                return BcWaitForAck(bcConst.Var_ERASE_TIMEOUT, cancel);
            });
        }
        #endregion

        #region BioChip and temperature
        /// <summary>
        /// A mounted BioChip gives a temperature voltage within the measurable range;
        /// uncalVTemp is that voltage, -1 when unread.
        /// </summary>
        protected virtual bool IsBioChipMounted(out double uncalVTemp)
        {
            uncalVTemp = -1;
            ushort tempV = 0;
            if (!BcGetTemperatureVoltage(ref tempV))
                return false;
            uncalVTemp = ApsMeaChipInfo.VoltTempDAC(tempV);
            return uncalVTemp >= ApsMeaChipInfo.MIN_MEASURABLE_VOLT_TEMP && uncalVTemp <= ApsMeaChipInfo.MAX_MEASURABLE_VOLT_TEMP;
        }

        protected virtual bool BcGetTemperatureVoltage(ref ushort tempV)
        {
            byte[] msg;
            if (!BcSendAndCheckCommandAndGetMessage(new[] { bcConst.Cmd_READ_TEMPERATURE }, out msg, 2))
                return false;
            tempV = (ushort)(msg[0] << 8 | msg[1]);
            return true;
        }

        public bool DisableTemperatureControl()
        {
            return BcSendAndCheckCommand(bcConst.Cmd_DISABLE_TEMPERATURE);
        }

        public bool EnableTemperatureControl()
        {
            return BcSendAndCheckCommand(bcConst.Cmd_ENABLE_TEMPERATURE);
        }

        /// <summary>
        /// The first byte of the FPGA status tells whether temperature control is on.
        /// </summary>
        public bool IsTemperatureControlEnabled()
        {
            byte[] status;
            return BcSendAndCheckCommandAndGetMessage(new[] { bcConst.Cmd_GET_FPGA_STATUS }, out status, 1) && status[0] != 0;
        }

        /// <summary>
        /// NaN when no BioChip with a valid tag (which holds the calibration) is mounted.
        /// </summary>
        public double GetTemperature()
        {
            double uncalVTemp;
            if (!IsBioChipMounted(out uncalVTemp) || !isChipTagValid || uncalVTemp < 0)
                return double.NaN;
            return ToTemperature(uncalVTemp);
        }

        /// <summary>
        /// Needs the calibration of a valid chip tag; the temperature must be within the settable
        /// range.
        /// </summary>
        public bool SetTemperature(double temp)
        {
            if (temp < ApsMeaChipInfo.MIN_SETTABLE_TEMP || temp > ApsMeaChipInfo.MAX_SETTABLE_TEMP)
                throw new ArgumentOutOfRangeException("temp");
            if (!isChipTagValid)
                return false;
            double vTemp = ApsMeaChipInfo.VoltTempDAC(chipTag.CalVoltTemp) + (temp - chipTag.CalTemp) * ApsMeaChipInfo.VOLT_TEMP_STEP;
            return SetTemperature(ApsMeaChipInfo.VoltTempADC(vTemp));
        }

        /// <summary>
        /// Enables temperature control and sets its target.
        /// </summary>
        public bool SetTemperature(ushort vTemp)
        {
            return RunLocked(() =>
                EnableTemperatureControl() &&
                BcSendAndCheckCommand(bcConst.Cmd_SET_TEMPERATURE, (byte)(vTemp >> 8), (byte)vTemp));
        }

        /// <summary>
        /// Degrees from the chip tag calibration: the calibration temperature plus one degree per
        /// VOLT_TEMP_STEP away from the calibration voltage.
        /// </summary>
        double ToTemperature(double vTemp)
        {
            return chipTag.CalTemp + (vTemp - ApsMeaChipInfo.VoltTempDAC(chipTag.CalVoltTemp)) / ApsMeaChipInfo.VOLT_TEMP_STEP;
        }

        /// <summary>
        /// Reads the tag of a newly mounted BioChip and reports the change.
        /// </summary>
        void UpdateBioChipStatus(bool mounted)
        {
            ApsTag tag = ApsTag.Empty;
            isChipMounted = mounted;
            isChipTagValid = mounted && ReadChipTag(out tag) && tag.Header.IsValidTagVersion && tag.CheckSum();
            chipTag = isChipTagValid ? tag : ApsTag.Empty;
            tempHistory.Clear();
            OnBioChipStatusChanged(new BioChipStatusChangedEventArgs(isChipMounted, isChipTagValid));
        }

        /// <summary>
        /// Timer callback: reports changes of the connection and of the BioChip, and the
        /// temperature of a mounted BioChip with a valid tag.
        /// </summary>
        void MonitorBioCam(object state)
        {
            if (Interlocked.Exchange(ref isMonitoring, 1) == 1)
                return;
            try
            {
                bool connected = BcSendAndCheckCommand(bcConst.Cmd_CHK_CONNECTION);
                if (connected != isConnected)
                {
                    isConnected = connected;
                    OnBioCAMStatusChanged(new BioCamStatusChangedEventArgs(connected));
                }
                if (!connected)
                    return;

                double uncalVTemp;
                bool mounted = IsBioChipMounted(out uncalVTemp);
                if (mounted != isChipMounted)
                    UpdateBioChipStatus(mounted);
                if (!mounted || !isChipTagValid || uncalVTemp < 0)
                    return;

                double temp = ToTemperature(uncalVTemp);
                tempHistory.Insert(0, temp);
                if (tempHistory.Count > TEMP_HISTORY_LENGTH)
                    tempHistory.RemoveAt(TEMP_HISTORY_LENGTH);
                OnBioChipTemperatureChanged(new BioChipTemperatureChangedEventArgs(temp, tempHistory.ToArray()));
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            finally
            {
                isMonitoring = 0;
            }
        }
        #endregion

        #region Chip tag
        public bool ReadChipTag(out ApsTag apsTag)
        {
            byte[] bytes = null;
            apsTag = ApsTag.Empty;
            if (!RunLocked(() => ChipTagReadBytes(0, ApsTag.TOTAL_LENGTH, out bytes)))
                return false;
            apsTag = ApsTag.FromBinary(bytes);
            return true;
        }

        /// <summary>
        /// Adds the checksum to the tag before writing it.
        /// </summary>
        public bool WriteChipTag(ApsTag chipTag)
        {
            chipTag.AddCheckSum();
            var bytes = chipTag.ToBinary();
            if (!RunLocked(() => ChipTagWriteBytes(0, bytes)))
                return false;
            this.chipTag = chipTag;
            isChipTagValid = chipTag.Header.IsValidTagVersion;
            return true;
        }

        public bool WriteMinutesOfUse(int min)
        {
            return UpdateChipTag(tag => tag.MinutesOfUse += min);
        }

        public bool WriteFirstUsageDateUtc(DateTime dateTime)
        {
            return UpdateChipTag(tag => tag.FirstUsageDateUtc = dateTime);
        }

        public bool WriteLastUsageDateUtc(DateTime dateTime)
        {
            return UpdateChipTag(tag => tag.LastUsageDateUtc = dateTime);
        }

        bool UpdateChipTag(Action<ApsTag> change)
        {
            return RunLocked(() =>
            {
                ApsTag tag;
                if (!ReadChipTag(out tag))
                    return false;
                change(tag);
                return WriteChipTag(tag);
            });
        }

        /// <summary>
        /// Writes the bytes in one command from fromPos, then reads them back to verify them.
        /// </summary>
        public virtual bool ChipTagWriteBytes(int fromPos, byte[] bytes)
        {
            if (fromPos + bytes.Length > bcConst.Var_CHIP_TAG_LENGTH)
                throw new ArgumentException("Invalid position within the chip tag");
            var cmd = new byte[bytes.Length + 2];
            cmd[0] = bcConst.Cmd_CHIP_TAG_WRITE;
            cmd[1] = (byte)fromPos;
            bytes.CopyTo(cmd, 2);
            byte[] written;
            if (!BcSendAndCheckCommand(cmd) || !ChipTagReadBytes(fromPos, bytes.Length, out written))
                return false;
            if (!written.SequenceEqual(bytes))
            {
                Logger.Log(LoggingEventType.Error, "Error in verifying data written to the chip tag.", "ChipTagWriteBytes");
                return false;
            }
            return true;
        }

        public virtual bool ChipTagReadBytes(int fromPos, int nPos, out byte[] bytes)
        {
            if (fromPos + nPos > bcConst.Var_CHIP_TAG_LENGTH)
                throw new ArgumentException("Invalid position within the chip tag");
            return BcSendAndCheckCommandAndGetMessage(new byte[] { bcConst.Cmd_CHIP_TAG_READ, (byte)fromPos, (byte)(fromPos + nPos - 1) }, out bytes, nPos);
        }
        #endregion

        #region Reference offset
        public bool SetReferenceOffset(double mVolt)
        {
            if (!DoesSupportFunc(BioCamFunc.ProgrammableReferenceOffset))
                return false;
            short offset = BioCamInfo.MilliVoltOffsetADC(mVolt);
            if (!BcSendAndCheckCommand(bcConst.Cmd_SET_REFERENCE_OFFSET, (byte)(offset >> 8), (byte)offset))
                return false;
            referenceOffset = mVolt;
            return true;
        }

        /// <summary>
        /// The calibration runs on the data of an ongoing acquisition.
        /// </summary>
        public void StartReferenceOffsetCalibration()
        {
            isAutocalibrating = bioChipCalibrator.StartCalibration();
        }

        public void StopReferenceOffsetCalibration()
        {
            bioChipCalibrator.StopCalibration();
            isAutocalibrating = false;
        }
        #endregion

        #region Events
        public event EventHandler<DataAcquiredEventArgs> DataAcquired;
        public event EventHandler<EventArgs> AcqBufferCritical;
        public event EventHandler<EventArgs> DataAcquisitionLoss;
        public event EventHandler<EventArgs> DataAcquisitionError;
        public event EventHandler<ProgressChangedEventArgs> UpdatingSettings;
        public event EventHandler<BioChipTemperatureChangedEventArgs> BioChipTemperatureChanged;
        public event EventHandler<BioCamStatusChangedEventArgs> BioCAMStatusChanged;
        public event EventHandler<BioChipStatusChangedEventArgs> BioChipStatusChanged;
        public event EventHandler<ClosedLoopStatusChangedEventArgs> ClosedLoopStatusChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> ReferenceOffsetCalibrationCompleted;
        public event EventHandler<EventArgs<double>> BioChipAvgSaturationChanged;

        protected virtual void OnDataAcquired(DataAcquiredEventArgs e)
        {
            DataAcquired?.Invoke(this, e);
        }

        void OnAcqBoardBufferCritical(object sender, EventArgs e)
        {
            AcqBufferCritical?.Invoke(this, e);
        }

        void OnAcqBoardDataAcquisitionLoss(object sender, EventArgs e)
        {
            DataAcquisitionLoss?.Invoke(this, e);
        }

        void OnAcqBoardDataAcquisitionError(object sender, EventArgs e)
        {
            DataAcquisitionError?.Invoke(this, e);
        }

        void OnAcqBoardUpdatingSettings(object sender, ProgressChangedEventArgs e)
        {
            UpdatingSettings?.Invoke(this, e);
        }

        protected virtual void OnBioChipTemperatureChanged(BioChipTemperatureChangedEventArgs e)
        {
            BioChipTemperatureChanged?.Invoke(this, e);
        }

        protected virtual void OnBioCAMStatusChanged(BioCamStatusChangedEventArgs e)
        {
            BioCAMStatusChanged?.Invoke(this, e);
        }

        protected virtual void OnBioChipStatusChanged(BioChipStatusChangedEventArgs e)
        {
            BioChipStatusChanged?.Invoke(this, e);
        }

        protected virtual void OnClosedLoopStatusChanged(ClosedLoopStatusChangedEventArgs e)
        {
            ClosedLoopStatusChanged?.Invoke(this, e);
        }

        protected virtual void OnReferenceOffsetCalibrationCompleted(RunWorkerCompletedEventArgs e)
        {
            ReferenceOffsetCalibrationCompleted?.Invoke(this, e);
        }

        protected virtual void OnBioChipAvgSaturationChanged(EventArgs<double> e)
        {
            BioChipAvgSaturationChanged?.Invoke(this, e);
        }
        #endregion
    }
}
