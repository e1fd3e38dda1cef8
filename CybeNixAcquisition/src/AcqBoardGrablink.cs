using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CybeNix.Diagnostic;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// The AcqBoardGrablink class reads acquisition data via the Grablink series frame grabbers through the MultiCam driver.
    /// 
    /// Warning: only data acquisition via the 'M' connector of the CameraLink interface is supported.
    /// </summary>
    public class AcqBoardGrablink : AcqBoardBase
    {
        #region Constants

        /// <summary>
        /// This caps both string parameter reads and a serial read with no explicit limit.
        /// </summary>
        protected const int MAX_VALUE_LENGTH = 1024;

        public const uint CONFIGURATION         = 0x20000000;    /* Configuration instance  (0x20000000) */
        public const uint BOARD                 = 0xE0000000;    /* Board instance          (0xE0000000) */
        public const uint CHANNEL               = 0x8000FFFF;    /* Channel instance        (0x8000FFFF) */
        public const uint DEFAULT_SURFACE_HANDLE= 0x4FFFFFFF;    /* Default target surface: McDefaultSurface = 0x4FFFFFFF */

        // Wait timeout defines
        public const int INFINITE = -1;  // wait for the signal forever

        public const int INDETERMINATE = -1;  // value to use with McGet

        public const int DISABLE = 0;  // disable Procfuncout or callback

        /// <summary>
        /// This is a base parameter id. A signal number is added to it to form the enable parameter
        /// for that signal.
        /// </summary>
        public const uint SignalEnable = 0x60000;  // Set to 1 to enable signalling, 0 otherwise

        public const int SIG_GOLOW = 0x1 << 12;  // Transition to low level on input signal
        public const int SIG_GOHIGH = 0x1 << 13;  // Transition to high level on input signal
        /// <summary>
        /// An open input is treated as both transitions at once, so it is the two bits combined:
        /// 0x1000 | 0x2000 = 0x3000.
        /// </summary>
        public const int SIG_GOOPEN = SIG_GOLOW | SIG_GOHIGH;  // Input signal goes to open

        #endregion

        #region Fields

        protected bool USE_BUFFER = false;        // Camera data to be stored in a buffer

        protected bool isOpen;

        protected uint channel;

        protected IntPtr serialRef;

        protected AcqCallbackDelegate acqCallback;

        protected uint timeCode;

        protected static bool isDriverOpen;

        protected static readonly object syncRootStatic = new object();

        protected string filePathBioCAM_LxxSP, filePathBioCAM_PxxSC;

        #endregion

        #region Constructor

        /// <summary>
        /// Writes the camera file of the line-scan BioCAM to the temporary folder, from where
        /// InitAcqCore hands it to MultiCam.
        /// </summary>
        public AcqBoardGrablink(int id)
            : base(id)
        {
            filePathBioCAM_LxxSP = Path.Combine(Path.GetTempPath(), "BioCAM_LxxSP.cam");
            File.WriteAllBytes(filePathBioCAM_LxxSP, Properties.Resources.BioCamLxxSpData);
        }

        #endregion

        #region Properties

        public override AcqBoardModel AcqBoardModel
        {
            get { return AcqBoardModel.GrabLink; }
        }

        public override bool IsOpen
        {
            get { return isOpen; }
        }

        #endregion

        #region Methods

        #region Open acquisition

        public override bool IsAvailable(int index)
        {
            try
            {
                MltcOpenDriver();

                int availableBoards;
                MltcGetParam(CONFIGURATION, "BoardCount", out availableBoards);
                // The identifier read here is stored in the shared serialNumber field, so a probe
                // overwrites whatever value was there before.
                MltcGetParam(BOARD, "BoardIdentifier", out serialNumber);

                // The serial check only runs when the index is in range. An out-of-range index
                // returns false without looking at the board.
                return (index < availableBoards) ? isSupportedSerial(serialNumber) : false;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                // The driver is always closed after a probe, success or failure. This also clears
                // the static open flag, so a later OpenCore opens it again.
                MltcCloseDriver();
            }
        }

        protected override void OpenCore(int index)
        {
            MltcOpenDriver();

            int availableBoards;
            MltcGetParam(CONFIGURATION, "BoardCount", out availableBoards);

            // Indexes are zero-based. With 2 boards installed, only 0 and 1 pass this check.
            if (index >= availableBoards)
            {
                string error = GetErrorMessage($"There are {availableBoards} Grablink boards installed on the system. Grablink board at index {index} cannot be found.");
                Log(LoggingEventType.Error, error);
                throw new AcqBoardException(error);
            }

            MltcGetParam(BOARD, "BoardIdentifier", out serialNumber);
            // Only boards whose identifier appears in the known list are accepted. Any other board
            // is rejected even when it is present.
            if (!isSupportedSerial(serialNumber))
            {
                throw new AcqBoardException("The board is not supported");
            }

            // Creates an acquisition channel
            MltcCreate("CHANNEL", out channel);
            // The channel has to be tied to a board and connector before any acquisition parameter
            // is set on it.
            MltcSetParam(channel, "DriverIndex", index);

            // Select the camera link connector on which the camera is connected (M, L or H)
            MltcSetParam(channel, "Connector", "M");

            // The serial link is opened during OpenCore. Its flag makes later ClSerialInit calls,
            // such as in SerialInitCore, return without reopening.
            ClSerialInit();

            isOpen = true;
        }

        protected override void InitAcqCore(BcDataProtocol bcDataProtocol)
        {
            // Only line-scan protocols are configured. Any other protocol fails here before the
            // channel is touched.
            if (!bcDataProtocol.LineScan) throw new NotImplementedException("Area-scan firmware is still not implemented for Grablink series acquisition boards.");

            // The cam file is loaded before the per-acquisition overrides. The values set after it
            // replace the ones it defines.
            MltcSetParam(channel, "CamFile", filePathBioCAM_LxxSP);
            MltcSetParam(channel, "DvalMode", bcDataProtocol.UseDval ? "DG" : "DN");
            // One page holds NFramesPerBuffer lines. Each line scanned is one frame of
            // NChsPerFrame pixels.
            MltcSetParam(channel, "PageLength_Ln", bcDataProtocol.NFramesPerBuffer.ToString());
            MltcSetParam(channel, "Hactive_Px", bcDataProtocol.NChsPerFrame.ToString());
            MltcSetParam(channel, "WindowX_Px", bcDataProtocol.NChsPerFrame.ToString());

            // The delegate is kept in a field so it stays reachable while the driver holds a
            // native pointer to it. A delegate that exists only as a temporary could be
            // garbage-collected, and the driver's next callback would then jump into freed code.
            acqCallback = AcqCallback;
            MltcRegisterCallback(channel, acqCallback, channel);

            // Enable signalling for the SURFACE_PROCESSING, ACQUISITION_FAILURE and UNRECOVERABLE_OVERRUN signals
            MltcSetParam(channel, "CallbackPriority", "HIGHEST");
            // This is the number of surfaces the driver cycles through. While the callback is
            // still copying, the board can keep filling the others.
            MltcSetParam(channel, "SurfaceCount", 80);
            // Signal enabling is set by numeric parameter id: the enable base plus the signal
            // number. For example, 0x60000 + 7 gives 0x60007 for acquisition failure.
            MltcSetParam(channel, SignalEnable + (uint)Signal.SIG_SURFACE_PROCESSING, "ON");
            MltcSetParam(channel, SignalEnable + (uint)Signal.SIG_ACQUISITION_FAILURE, "ON");
            MltcSetParam(channel, SignalEnable + (uint)Signal.SIG_UNRECOVERABLE_OVERRUN, "ON");

            // Propagate all the acquisition parameters to the camera and FrameGrabber
            MltcSetParam(channel, "ChannelState", "READY");
        }

        protected override void StartCore()
        {
            // The gap check in the callback compares against this value, so it is reset on every
            // start. The first frame of a run is only compared against zero.
            timeCode = 0;

            // Activate the acquisition channel
            string channelState;
            MltcGetParam(channel, "ChannelState", out channelState);
            // ACTIVE is requested only when the channel is not already active. Starting twice
            // therefore does not reissue the state change.
            if (channelState != "ACTIVE")
            {
                MltcSetParam(channel, "ChannelState", "ACTIVE");
            }
        }
        #endregion

        #region Close acquisition

        protected override void StopCore()
        {
            MltcSetParam(channel, "ChannelState", "IDLE");
        }

        protected override void CloseCore()
        {
            // The channel is deleted and its handle cleared before the serial link and the driver
            // are closed. The driver is closed last because both the channel and the serial link
            // belong to it.
            MltcDelete(channel);

            channel = 0;
            ClSerialClose(serialRef);
            isOpen = false;

            MltcCloseDriver();
        }

        #endregion

        #region Serial port

        protected override void SerialInitCore(BcSerialPort bcSerialPort)
        {
            ClSerialInit();
            // The baud rate enum is converted to its numeric rate before it is passed to the
            // serial library.
            ClSerialSet((uint)AcquisitionExtensions.ToBaudRate(bcSerialPort.BaudRate));
        }

        protected override void SerialWriteCore(params byte[] data)
        {
            ClSerialWrite(data);
        }

        protected override void SerialReadCore(out byte[] data, int maxLength)
        {
            ClSerialRead(out data, maxLength);
        }

        protected override void SerialReadCore(out byte[] data)
        {
            // Without a limit, a read takes at most MAX_VALUE_LENGTH (1024) bytes.
            ClSerialRead(out data, MAX_VALUE_LENGTH);
        }

        protected override void SerialFlushCore()
        {
            ClSerialFlush();
        }

        #endregion

        #region Errors

        protected override string GetErrorCode(int errorCode)
        {
            // Codes may be negative, so the magnitude is used. Both 3 and -3 map to the same
            // message.
            uint instance = (uint)Math.Abs(errorCode);
            // One extra byte is allocated beyond the size passed to the driver, so a full-length
            // string still has room for its terminator.
            IntPtr intPtr = Marshal.AllocHGlobal(MAX_VALUE_LENGTH + 1);
            string error;
            try
            {
                // The error text is read as a string parameter of the configuration instance. Its
                // id is an offset plus the error's magnitude. For example, error code -3 reads
                // parameter 1600000 + 5632 + 3 = 1605635. If the read fails, the message falls
                // back to "Unknown error".
                if (NativeMethods.McGetParamStr(CONFIGURATION, (uint)(1600000 + 5632 + instance), intPtr, MAX_VALUE_LENGTH) != 0)
                    error = "Unknown error";
                else
                    error = Marshal.PtrToStringAnsi(intPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }

            return error;
        }

        #endregion

        /// <summary>
        /// Any failure is reported as zero boards. The driver is left open afterwards, and the
        /// static flag records that.
        /// </summary>
        public static int NAvailable()
        {
            try
            {
                MltcOpenDriver();

                int value;
                MltcGetParamStatic(CONFIGURATION, "BoardCount", out value);
                return value;
            }
            catch (System.Exception )
            {
                return 0;
            }
        }

        /// <summary>
        /// The open flag is static, so all instances share one driver session. Once it is set,
        /// later calls return at once until MltcCloseDriver clears it.
        /// </summary>
        protected static void MltcOpenDriver()
        {
            if (isDriverOpen)
                return;

            int status;

            for (int i = 0; i < 2; i++)
            {
                // Driver calls go through a static lock because the driver state is process-wide,
                // not per board.
                lock (syncRootStatic)
                {
                    status = NativeMethods.McOpenDriver();
                }

                // Every attempt's status is checked, so a failure on either pass throws. The open
                // flag is then left unset.
                LogInformationOrThrowOnErrorStatic(status, "Opening Multicam driver", MethodBase.GetCurrentMethod().Name);
            }

            isDriverOpen = true;
        }

        protected static void MltcGetParamStatic(uint instance, string parameterName, out int value)
        {
            int status;
            lock (syncRootStatic)
            {
                status = NativeMethods.McGetParamNmInt(instance, parameterName, out value);
            }

            LogInformationOrThrowOnErrorStatic(status, $"Getting parameter '{parameterName}'", "MltcGetParam");
        }

        protected static void MltcCloseDriver()
        {
            int status;
            lock (syncRootStatic)
            {
                status = NativeMethods.McCloseDriver();
            }

            LogInformationOrThrowOnErrorStatic(status, "Closing Multicam driver", MethodBase.GetCurrentMethod().Name);

            // The flag is cleared only after the status check. If closing throws, the driver is
            // still treated as open.
            isDriverOpen = false;
        }

        #region Multicam methods

        #region Board

        private readonly string[] _knownSerials = new[]  { "C1036177","B1016104",  };
        /// <summary>
        /// The comparison is exact and case-sensitive. A null identifier never matches.
        /// </summary>
        private bool isSupportedSerial(string serial) => _knownSerials.Contains(serial);

        #endregion

        #region Channel

        // CALLBACK FUNCTION FOR CHANNEL ACTIVITY
        protected void AcqCallback(ref SignalInfoStruct signalInfo)
        {
            // Only surface-processing signals carry image data. Failure and overrun signals,
            // enabled in InitAcqCore, are reported as acquisition errors and nothing is copied for
            // them.
            switch (signalInfo.Signal)
            {
                case (int)Signal.SIG_SURFACE_PROCESSING:
                    break;
                default:
                    Logger.Log(LoggingEventType.Error, "Wrong callback signal. Signal: " + (AcqBoardGrablink.Signal)signalInfo.Signal, "AcqCallback");
                    OnDataAcquisitionError(EventArgs.Empty);
                    return;
            }
            try
            {
                uint frameTimeCode;
                // Logging is suppressed inside the callback. With preventLogging set, a bad status
                // is neither logged nor thrown, so this read cannot reach the catch below.
                MltcGetParam(signalInfo.SignalInfo, "TimeCode", out frameTimeCode, true);
                // Consecutive surfaces carry consecutive time codes, so any jump larger than one
                // means frames were skipped. For example, a previous code of 41 followed by 43
                // raises a loss, while 42 does not. A code equal to or below the previous one
                // raises nothing.
                if (frameTimeCode > timeCode + 1) OnDataAcquisitionLoss(EventArgs.Empty);
                // The stored code is updated even after a loss. The next comparison is then made
                // against the latest received frame, not the last gap-free one.
                timeCode = frameTimeCode;

                // Get the surface address and size
                int surfaceSizeX, surfaceSizeY;
                IntPtr surfaceAddress;
                // The channel handle was registered as the callback context, so it comes back
                // here. Image sizes are read from the channel, while the time code and address are
                // read from the surface in SignalInfo.
                uint context = (uint)(int)signalInfo.Context;
                MltcGetParam(context, "ImageSizeX", out surfaceSizeX, true);
                MltcGetParam(context, "ImageSizeY", out surfaceSizeY, true);
                MltcGetParam(signalInfo.SignalInfo, "SurfaceAddr", out surfaceAddress, true);

                // COPY DATA HERE
                byte[] buffer = new byte[surfaceSizeX * surfaceSizeY * 2];
                Marshal.Copy(surfaceAddress, buffer, 0, buffer.Length);

                FillBuffer(buffer);

                // Release the surface for further acquisition
                MltcSetParam(signalInfo.SignalInfo, "SurfaceState", "FREE", true);
            }
            catch (AcqBoardException)
            {
                OnDataAcquisitionError(EventArgs.Empty);
            }
        }

        // CREATE AN INSTANCE OF A MULTI-CAM STRUCT
        protected void MltcCreate(uint modelInstance, out uint instance)
        {
            int status;
            lock (syncRootStatic)
            {
                status = NativeMethods.McCreate(modelInstance, out instance);
            }

            LogInformationOrThrowOnErrorStatic(status, $"Creating '{modelInstance}' instance", MethodBase.GetCurrentMethod().Name);
        }

        // CREATE AN INSTANCE OF A MULTI-CAM STRUCT
        protected void MltcCreate(string modelName, out uint instance)
        {
            int status;
            lock (syncRootStatic)
            {
                status = NativeMethods.McCreateNm(modelName, out instance);
            }

            LogInformationOrThrowOnErrorStatic(status, $"Creating '{modelName}' instance", MethodBase.GetCurrentMethod().Name);
        }

        // DELETE THE CHANNEL
        protected void MltcDelete(uint instance)
        {
            int status;
            lock (syncRootStatic)
            {
                status = NativeMethods.McDelete(instance);
            }

            LogInformationOrThrowOnErrorStatic(status, $"Deleting '{instance}' instance", MethodBase.GetCurrentMethod().Name);
        }

        // -----------------------------------------------------------------------
        //   SET PARAMETERS
        // -----------------------------------------------------------------------

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, int value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamInt(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, int value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmInt(instance, parameterName, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, string value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamStr(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, string value, bool preventLogging = false)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmStr(instance, parameterName, value);
            }

            // With preventLogging set, the status is discarded entirely, so a failed set is
            // neither logged nor thrown. This is the form used inside the acquisition callback.
            if (!preventLogging)
                LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, double value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamFloat(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, double value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmFloat(instance, parameterName, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, uint value) //INSTANCE
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamInst(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, uint value)  //INSTANCE
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmInst(instance, parameterName, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, IntPtr value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamPtr(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, IntPtr value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmPtr(instance, parameterName, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the specified parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, uint parameterId, long value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamInt64(instance, parameterId, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterId}' to value '{value}'", "MltcSetParam", false);
        }

        /// <summary>
        /// Sets the named parameter associated with the specified instance to the specified value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcSetParam(uint instance, string parameterName, long value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McSetParamNmInt64(instance, parameterName, value);
            }

            LogInformationOrThrowOnError(status, $"Setting parameter '{parameterName}' to value '{value}'", "MltcSetParam", false);
        }

        // -----------------------------------------------------------------------
        //   GET PARAMETERS
        // -----------------------------------------------------------------------

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out int value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamInt(instance, parameterId, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out int value, bool preventLogging = false)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamNmInt(instance, parameterName, out value);
            }

            // As with the setter, preventLogging also drops error checking, and value is whatever
            // the driver wrote.
            if (!preventLogging)
                LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out string value)
        {
            // This uses the same extra-byte layout as GetErrorCode. At most MAX_VALUE_LENGTH bytes
            // are written, and the string is read only after a successful status.
            IntPtr ptrStr = Marshal.AllocHGlobal(MAX_VALUE_LENGTH + 1);

            int status;
            try
            {
                lock (syncRoot)
                {
                    status = NativeMethods.McGetParamStr(instance, parameterId, ptrStr, MAX_VALUE_LENGTH);
                }

                LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);

                // The text is read as ANSI, so it ends at the first zero byte in the buffer.
                value = Marshal.PtrToStringAnsi(ptrStr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrStr);
            }
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out string value)
        {
            IntPtr ptrStr = Marshal.AllocHGlobal(MAX_VALUE_LENGTH + 1);

            int status;
            try
            {
                lock (syncRoot)
                {
                    status = NativeMethods.McGetParamNmStr(instance, parameterName, ptrStr, MAX_VALUE_LENGTH);
                }
                LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);

                // The unmanaged buffer is freed in finally, so a thrown status check does not leak
                // it.
                value = Marshal.PtrToStringAnsi(ptrStr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrStr);
            }
        }

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out double value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamFloat(instance, parameterId, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out double value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamNmFloat(instance, parameterName, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out uint value)  //INSTANCE
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamInst(instance, parameterId, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out uint value, bool preventLogging = false)  //INSTANCE
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamNmInst(instance, parameterName, out value);
            }

            if (!preventLogging)
                LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out IntPtr value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamPtr(instance, parameterId, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out IntPtr value, bool preventLogging = false)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamNmPtr(instance, parameterName, out value);
            }
            if (!preventLogging)
                LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the specified parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterID">The parameter identifier.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, uint parameterId, out long value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamInt64(instance, parameterId, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterId}'", "MltcGetParam", false);
        }

        /// <summary>
        /// Gets the named parameter associated with the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        protected void MltcGetParam(uint instance, string parameterName, out long value)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetParamNmInt64(instance, parameterName, out value);
            }

            LogInformationOrThrowOnError(status, $"Getting parameter '{parameterName}'", "MltcGetParam", false);
        }

        // -----------------------------------------------------------------------
        //   CALLBACK & SIGNAL
        // -----------------------------------------------------------------------

        /// <summary>
        /// Registers the specified callback function for the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="callbackFunction">The callback function.</param>
        /// <param name="context">The context.</param>
        protected void MltcRegisterCallback(uint instance, AcqCallbackDelegate callbackFunction, uint context)
        {
            int status;
            lock (syncRoot)
            {
                // The context passed here comes back unchanged in SignalInfoStruct.Context on
                // every callback.
                status = NativeMethods.McRegisterCallback(instance, callbackFunction, context);
            }

            LogInformationOrThrowOnError(status, "Registering acquisition callback", "MltcRegisterCallback", false);
        }

        /// <summary>
        /// Waits the signal.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="signal">The signal.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="info">The information.</param>
        protected void MltcWaitSignal(uint instance, int signal, uint timeout, out SignalInfoStruct info)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McWaitSignal(instance, signal, timeout, out info);
            }

            LogInformationOrThrowOnError(status, "WaitSignal", "MltcWaitSignal", false);
        }

        /// <summary>
        /// Gets the signal information.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="signal">The signal.</param>
        /// <param name="info">The information.</param>
        protected void MltcGetSignalInfo(uint instance, int signal, out SignalInfoStruct info)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.McGetSignalInfo(instance, signal, out info);
            }

            LogInformationOrThrowOnError(status, "Getting signal information", "MltcGetSignalInfo", false);
        }

        #endregion

        #region Clser library methods

        // -----------------------------------------------------------------------
        //   CLSER METHODS
        // -----------------------------------------------------------------------

        /// <summary>
        /// Clses the serial initialize.
        /// </summary>
        protected void ClSerialInit()
        {
            // Init is idempotent. Once the link is open, repeated calls do nothing until
            // ClSerialClose clears the flag.
            if (isSerialInitialized)
                return;

            int status;
            lock (syncRoot)
            {
                // Serial port 0 is always opened. The handle obtained here is used by every later
                // serial call.
                status = NativeMethods.ClSerialInit2(0, out serialRef);
            }

            LogInformationOrThrowOnError(status == 0, "Opening serial communication", "ClSerialInit", false);

            // The flag is set only on success, so a failed open is tried again on the next call.
            if (status == 0)
            {
                isSerialInitialized = true;
            }
        }

        /// <summary>
        /// Clses the serial set.
        /// </summary>
        /// <param name="baudRate">The bund rate.</param>
        protected void ClSerialSet(uint baudRate)
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.ClSetBaudRate(serialRef, baudRate);
            }

            LogInformationOrThrowOnError(status == 0, "Setting baud rate", "ClSerialSet", false);
        }

        /// <summary>
        /// Clses the serial write.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="timeout">The timeout.</param>
        protected void ClSerialWrite(byte[] buffer, uint timeout = 500)
        {
            // The array is pinned so the native call gets a fixed address that the garbage
            // collector cannot move. The pin is released before the status check, so a throw does
            // not leave the array pinned.
            GCHandle hBuff = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // This length is passed by reference. The library may update it, but the updated value
            // is not read afterwards.
            uint bufferLength = (uint)buffer.Length;

            int status;
            lock (syncRoot)
            {
                status = NativeMethods.ClSerialWrite2(serialRef, hBuff.AddrOfPinnedObject(), ref bufferLength, timeout);
            }

            hBuff.Free();

            ThrowOnError(status == 0, "Writing data to serial port", "ClSerialWrite");
        }

        /// <summary>
        /// Clses the serial read.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="maxLength">Maximum length.</param>
        /// <param name="timeout">The timeout.</param>
        protected void ClSerialRead(out byte[] buffer, int maxLength, uint timeout = 500)
        {
            int status;
            lock (syncRoot)
            {
                // Reading and the availability check happen under one lock, so no other serial
                // call can consume bytes between them.
                uint numBytesAvail = 0;
                buffer = new byte[0];

                status = NativeMethods.ClGetNumBytesAvail(serialRef, ref numBytesAvail);
                if (status != 0)
                {
                    string error = $"Error in reading number of available bytes on the serial port";
                    Log(LoggingEventType.Error, error);
                    throw new AcqBoardException(error);
                }

                // When nothing is waiting, an empty array is returned rather than null, and the
                // port is not read.
                if (numBytesAvail == 0)
                    return;

                // At most maxLength bytes are taken. For example, 2000 available with a limit of
                // 1024 reads 1024 and leaves the rest for the next call.
                uint numBytesToRead = (numBytesAvail > maxLength) ? (uint)maxLength : numBytesAvail;

                buffer = new byte[numBytesToRead];
                GCHandle hBuff = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                status = NativeMethods.ClSerialRead2(serialRef, hBuff.AddrOfPinnedObject(), ref numBytesToRead, timeout);

                hBuff.Free();

                ThrowOnError(status == 0, "Reading data from the serial port", "ClSerialRead");
            }
        }

        /// <summary>
        /// Clses the serial flush.
        /// </summary>
        protected void ClSerialFlush()
        {
            int status;
            lock (syncRoot)
            {
                status = NativeMethods.ClFlushPort(serialRef);
            }

            ThrowOnError(status == 0, "Flushing the serial port", "ClSerialFlush");
        }

        /// <summary>
        /// Clses the serial close.
        /// </summary>
        /// <param name="serialRef">The serial reference.</param>
        protected void ClSerialClose(IntPtr serialRef)
        {
            lock (syncRoot)
            {
                // The flag is cleared under the same lock as the close. A later init then sees the
                // closed state and opens a new handle.
                NativeMethods.ClSerialClose2(serialRef);
                isSerialInitialized = false;
            }
        }

        #endregion

        #endregion

        #endregion

        // -----------------------------------------------------------------------
        //   MULTICAM
        // -----------------------------------------------------------------------
        #region Nested types

        protected struct SignalInfoStruct
        {
            /// <summary>
            /// The field order and types must match the driver's native signal structure, because
            /// it is marshalled by position in both callbacks and waits.
            /// </summary>
            public IntPtr Context;
            public uint Instance;
            public int Signal;
            public uint SignalInfo;
            public uint SignalContext;
        }

        /// <summary>
        /// The native driver invokes this signature directly. Keep the ref parameter so the
        /// structure is passed by pointer.
        /// </summary>
        protected delegate void AcqCallbackDelegate(ref SignalInfoStruct signalInfo);

        /// <summary>
        /// These numbers are passed straight to the driver. Both the enable ids in InitAcqCore and
        /// the switch in AcqCallback depend on them.
        /// </summary>
        public enum Signal : int
        {
            SIG_ANY = 0,
            SIG_SURFACE_PROCESSING = 0x1,
            SIG_SURFACE_FILLED = 0x2,
            SIG_UNRECOVERABLE_OVERRUN = 0x3,
            SIG_FRAMETRIGGER_VIOLATION = 0x4,
            SIG_START_EXPOSURE = 5,
            SIG_END_EXPOSURE = 6,
            SIG_ACQUISITION_FAILURE = 7,
            SIG_CLUSTER_UNAVAILABLE = 8,
            SIG_RELEASE = 9,
            SIG_END_ACQUISITION_SEQUENCE = 10,
            SIG_START_ACQUISITION_SEQUENCE = 11,
            SIG_END_CHANNEL_ACTIVITY = 12,
        };

        #endregion

        #region External method definitions

        private class NativeMethods
        {
            [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
            public static extern IntPtr LoadLibrary(string lpFileName);

            #region Multicam

            [DllImport("MultiCam.dll", EntryPoint = "McOpenDriver")] internal static extern int McOpenDriver( IntPtr IniFilePath = default(IntPtr));

            [DllImport("MultiCam.dll", EntryPoint = "McCloseDriver")] internal static extern int McCloseDriver();

            [DllImport("MultiCam.dll", EntryPoint = "McCreate")] internal static extern int McCreate(uint ModelInstance, out uint Instance);

            [DllImport("MultiCam.dll", EntryPoint = "McCreateNm")] internal static extern int McCreateNm(string ModelName, out uint Instance);

            [DllImport("MultiCam.dll", EntryPoint = "McDelete")] internal static extern int McDelete(uint Instance);

            // -----------------------------------------------------------------------
            //   SET PARAMETERS
            // -----------------------------------------------------------------------

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamInt")] internal static extern int McSetParamInt(uint Instance, uint ParameterId, int Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmInt")] internal static extern int McSetParamNmInt(uint Instance, string ParameterName, int Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamStr")] internal static extern int McSetParamStr(uint Instance, uint ParameterId, string Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmStr")] internal static extern int McSetParamNmStr(uint Instance, string ParameterName, string Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamFloat")] internal static extern int McSetParamFloat(uint Instance, uint ParameterId, double Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmFloat")] internal static extern int McSetParamNmFloat(uint Instance, string ParameterName, double Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamInst")] internal static extern int McSetParamInst(uint Instance, uint ParameterId, uint Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmInst")] internal static extern int McSetParamNmInst(uint Instance, string ParameterName, uint Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamPtr")] internal static extern int McSetParamPtr(uint Instance, uint ParameterId, IntPtr Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmPtr")] internal static extern int McSetParamNmPtr(uint Instance, string ParameterName, IntPtr Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamInt64")] internal static extern int McSetParamInt64(uint Instance, uint ParameterId, long Value);

            [DllImport("MultiCam.dll", EntryPoint = "McSetParamNmInt64")] internal static extern int McSetParamNmInt64(uint Instance, string ParameterName, long Value);

            // -----------------------------------------------------------------------
            //   GET PARAMETERS
            // -----------------------------------------------------------------------

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamInt")] internal static extern int McGetParamInt(uint Instance, uint ParameterId, out int Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmInt")] internal static extern int McGetParamNmInt(uint Instance, string ParameterName, out int Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamStr")] internal static extern int McGetParamStr(uint Instance, uint ParameterId, IntPtr Value, uint Size);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmStr")] internal static extern int McGetParamNmStr(uint Instance, string ParameterName, IntPtr Value, uint Size);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamFloat")] internal static extern int McGetParamFloat(uint Instance, uint ParameterId, out double Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmFloat")] internal static extern int McGetParamNmFloat(uint Instance, string ParameterName, out double Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamInst")] internal static extern int McGetParamInst(uint Instance, uint ParameterId, out uint Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmInst")] internal static extern int McGetParamNmInst(uint Instance, string ParameterName, out uint Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamPtr")] internal static extern int McGetParamPtr(uint Instance, uint ParameterId, out IntPtr Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmPtr")] internal static extern int McGetParamNmPtr(uint Instance, string ParameterName, out IntPtr Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamInt64")] internal static extern int McGetParamInt64(uint Instance, uint ParameterId, out long Value);

            [DllImport("MultiCam.dll", EntryPoint = "McGetParamNmInt64")] internal static extern int McGetParamNmInt64(uint Instance, string ParameterName, out long Value);

            // -----------------------------------------------------------------------
            //   CALLBACK & SIGNAL
            // -----------------------------------------------------------------------

            [DllImport("MultiCam.dll", EntryPoint = "McRegisterCallback")] internal static extern int McRegisterCallback(uint Instance, AcqCallbackDelegate CallbackFunction, uint Context);

            [DllImport("MultiCam.dll", EntryPoint = "McWaitSignal")] internal static extern int McWaitSignal(uint Instance, int Signal, uint Timeout, out SignalInfoStruct Info);

            [DllImport("MultiCam.dll", EntryPoint = "McGetSignalInfo")] internal static extern int McGetSignalInfo(uint Instance, int Signal, out SignalInfoStruct Info);

            #endregion

            #region Clser

            [DllImport("clseremc.dll", EntryPoint = "clSerialInit")] internal static extern int ClSerialInit2(uint serialIndex, out IntPtr serialRef);

            [DllImport("clseremc.dll", EntryPoint = "clSerialClose")] internal static extern void ClSerialClose2(IntPtr serialRef);

            [DllImport("clseremc.dll", EntryPoint = "clSetBaudRate")] internal static extern int ClSetBaudRate(IntPtr serialRef, uint baudRate);

            [DllImport("clseremc.dll", EntryPoint = "clSerialRead")] internal static extern int ClSerialRead2(IntPtr serialRef, IntPtr buffer, ref uint bufferSize, uint timeOut);

            [DllImport("clseremc.dll", EntryPoint = "clSerialWrite")] internal static extern int ClSerialWrite2(IntPtr serialRef, IntPtr buffer, ref uint bufferSize, uint timeOut);

            [DllImport("clseremc.dll", EntryPoint = "clFlushPort")] internal static extern int ClFlushPort(IntPtr serialRef);

            [DllImport("clseremc.dll", EntryPoint = "clFlushInputBuffer")] internal static extern int ClFlushInputBuffer(IntPtr serialRef);

            [DllImport("clseremc.dll", EntryPoint = "clGetNumBytesAvail")] internal static extern int ClGetNumBytesAvail(IntPtr serialRef, ref uint numBytesAvail);

            [DllImport("clseremc.dll", EntryPoint = "clGetNumSerialPorts")] internal static extern int ClGetNumSerialPorts(ref uint numSerialPorts);

            #endregion
        }

        #endregion
    }
}
