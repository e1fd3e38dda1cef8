/*
 * Configures and queries a recording device through one shared manager object. Public fields hold
 * acquisition, analog and capture settings. DefineAcqParameters turns frameRate and nAcqChs into
 * frame-grabber buffer geometry, and the FPGA methods turn the other settings into command
 * messages. Most setters clear ideaErrorCode, send one or more commands with
 * SendFPGAMessageAndWaitForExecution, stop at the first failure, and report through ReportMessage,
 * which records the error code and passes text to callbackDelegateMessage. Queries pair
 * SendFPGAMessage with GetFPGAMessage and read a fixed number of reply bytes. leonardoHandle,
 * frameRate, hpCutOffFrequency and isLegacyFirmware are state that later calls depend on.
 */
using System;
using System.Runtime.InteropServices;
using LnrdFuncs;
using System.IO;

namespace CybeNixRecorder
{
    public partial class IdeaRecorderManager
    {
        #region Members
        /// <summary>
        /// Selects which reference-offset command SetReferenceOffset sends. Nothing in this file
        /// sets it to true, so the titanium command is used unless another part of the class
        /// changes it.
        /// </summary>
        private bool isAluminumChip = false;
        /// <summary>
        /// When true, FilterFPGA skips the IIR coefficient upload and only toggles the output flag
        /// from dataType, and GetTemperatureVoltage returns true without querying the device.
        /// </summary>
        private bool isLegacyFirmware = false;
        private bool leonardoAcqParamsNeedReinitialization = false;
        /// <summary>
        /// SetRoiFPGA reads this array's Length and elements, so it must hold an array before that
        /// call. GetFpgaClockCyclesPerFrame and ComputeAcqFrameRate take their ROIs as a parameter
        /// instead of reading this field.
        /// </summary>
        private IdeaRoi[] rois = null;
        /// <summary>
        /// DefineAcqParameters derives frames per buffer from this value, SetFilter validates the
        /// cutoff against it, and FilterFPGA normalises the cutoff by it. At its initial 0,
        /// SetFilter rejects every cutoff and DefineAcqParameters computes 0 frames per buffer.
        /// </summary>
        private int frameRate = 0;
        /// <summary>
        /// Null means no high-pass filter is configured. In that case FilterFPGA sends nothing and
        /// still reports success. The value is only accepted through SetFilter, which checks it
        /// against frameRate.
        /// </summary>
        private float? hpCutOffFrequency = null;
        private ValueType bioCamVersion = null;
        #endregion

        #region Properties
        /// <summary>
        /// Has only a getter, so callers outside the class can read the acquisition rate but not
        /// change it through this property.
        /// </summary>
        public int FrameRate { get { return frameRate; } }
        #endregion

        #region Singleton
        /// <summary>
        /// Created eagerly by the static initializer, so the unmanaged allocation in the
        /// constructor happens the first time the type is touched, even before GetInstance is
        /// called.
        /// </summary>
        private static IdeaRecorderManager pIdeaRecorderManager = new IdeaRecorderManager();

        /// <summary>
        /// Every call returns the same eagerly created object, so all the settings fields below are
        /// shared by every caller in the process.
        /// </summary>
        public static IdeaRecorderManager GetInstance()
        {
            return pIdeaRecorderManager;
        }
        #endregion

        #region Public Fields
        //FPGA
        [MarshalAs(UnmanagedType.U2)]
        public Int16 frameRateDivider;

        [MarshalAs(UnmanagedType.U2)]
        public Int16 calIntervalFrames;

        /// <summary>
        /// Read by SetSystemCh. The value -1 removes the system-channel output. Any other value is
        /// sent as two bytes, high byte first.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public Int16 systemChannelOutputAddress;

        /// <summary>
        /// Selects the SetAnalogIO mode: 1 is record input, 2 is stim trigger, 3 is camera trigger
        /// and 4 is channel output. Any other value leaves the analog I/O in its reset state.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public Int16 analogIOSetting;

        /// <summary>
        /// Used by SetAnalogIO only in modes 1 to 3. The value -1 removes the analog system-channel
        /// routing, and any other value is sent high byte first.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public Int16 analogIOSystemChannelOutputAddress;

        /// <summary>
        /// In SetAnalogIO mode 2 this byte is cast to sbyte. Values above 127 keep their bit
        /// pattern but read as negative.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte stimChannelAddress;

        /// <summary>
        /// Sent by SetAnalogIO mode 4 as two bytes, high byte first.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public Int16 analogChannelOutput;

        /// <summary>
        /// Sent by SetAnalogIO mode 3 before the trigger level and trigger-on commands.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public Int16 analogTrigDelay;

        /// <summary>
        /// DefineAcqParameters uses this as the image width, one 16-bit column per channel.
        /// </summary>
        public Int32 nAcqChs;
        /// <summary>
        /// DefineAcqParameters divides this size by the bytes per buffer to get numBufferLnrd, so
        /// it must be set before that call.
        /// </summary>
        public Int32 leonardoCam1Buffersize;

        /// <summary>
        /// When true, ReportMessage drops messages whose code is NO_ERROR but still forwards every
        /// error message. The error code is recorded in both cases.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool inhibitMsgReport = false;

        /// <summary>
        /// Holds the code of the most recent ReportMessage call. Most FPGA methods also reset it to
        /// NO_ERROR when they start.
        /// </summary>
        public IdeaErrorCode ideaErrorCode = IdeaErrorCode.NO_ERROR;
        public string report;

        //Leonardo
        public Int32 nCaptures = 0;
        public Int32 nCaptureMips = 0;
        public UInt64 prevTimeStamp = 0;
        public Int64 timeStampFreq = 0;
        /// <summary>
        /// DefineAcqParameters resets both useMips and calculateThreshold to false.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool useMips = false;
        [MarshalAs(UnmanagedType.Bool)]
        public bool calculateThreshold = false;

        // parameters until captureStart
        public UInt32 numBufferLnrd = 0;
        /// <summary>
        /// numBufferLnrd above, this field and skip below are all overwritten by
        /// DefineAcqParameters. numBufferLnrd gets at most 80, numBufferHost gets 1 and skip gets
        /// 0.
        /// </summary>
        public UInt32 numBufferHost = 0;
        public UInt32 skip = 0;

        /// <summary>
        /// DefineAcqParameters sets x and y to 0, width to the channel count and height to the
        /// frames per buffer.
        /// </summary>
        public UInt16 x;
        public UInt16 y;
        public UInt16 width;
        public UInt16 height;
        /// <summary>
        /// Equals height * width * 2 after DefineAcqParameters, and nFramesPerBuffer equals height.
        /// </summary>
        public Int32 nBytesPerBuffer;
        public Int32 nFramesPerBuffer;
        /// <summary>
        /// SetGainFPGA maps 4, 8 and 16 to device codes. Any other value, including 0, sends code
        /// 0.
        /// </summary>
        public Int16 gainAmplifier;

        //BioCAM
        public Int16 filter;
        /// <summary>
        /// Only used when isLegacyFirmware is true. There a nonzero value makes FilterFPGA send the
        /// 0x40 output flag.
        /// </summary>
        public Int16 dataType;

        /// <summary>
        /// DefineAcqParameters always sets this to RAW16_64x64, whose two bytes per pixel match the
        /// factor used for nBytesPerBuffer.
        /// </summary>
        public LnrdVideoFormatEnum videoFormat;
        
        public LnrdCaptureModeEnum captureMode;
        /// <summary>
        /// Starts as the software trigger, and DefineAcqParameters assigns the same value again.
        /// </summary>
        public LnrdCaptureTriggerEnum captureTrigger = LnrdCaptureTriggerEnum.LNRD_SOFTWARE_TRIGGER;

        public UInt32 ver = 0;
        public UInt32 num = 0;
        /// <summary>
        /// Holds UInt32.MaxValue while no device is open. CloseLeonardo restores that value after a
        /// successful LnrdClose.
        /// </summary>
        public UInt32 leonardoHandle;
        public UInt32 bufferHostNumber = 0;
        /// <summary>
        /// Holds the raw status of the last LnrdClose or LnrdReleaseLibrary call. After either
        /// method returns false, a caller can read it.
        /// </summary>
        public UInt32 ret;
        public Int32 bufferNumberToRecover = 0;
        public Int32 captureFrameToRecover = 0;
        public MemoryStream memoryStream;
        public Int32 bufferHostNumberToRecover = 0;

        public unsafe byte** byteArray;
        #endregion

        /// <summary>
        /// Private so GetInstance is the only way to reach the object. UInt32.MaxValue is the "no
        /// device open" sentinel that IsLeonardoOpen and CloseLeonardo test for.
        /// </summary>
        unsafe private IdeaRecorderManager()
        {
            // Reserves room for two 4-byte entries in unmanaged memory. Nothing here frees it, so
            // the block lives for the whole process along with the singleton.
            byteArray = (byte**)Module1.malloc(2 * 4);
            leonardoHandle = UInt32.MaxValue;
        }

        #region Delegates
        public CallbackDelegate callbackDelegate;
        public CallbackDelegateOverFlow callbackDelegatOverFlow;

        /// <summary>
        /// ReportMessage invokes this delegate without a null check, so it must be assigned before
        /// any FPGA or library method runs.
        /// </summary>
        public CallbackDelegateMessage callbackDelegateMessage;
        #endregion

        /// <summary>
        /// Derives the capture geometry from frameRate and nAcqChs, so both must be set before
        /// calling. Each buffer holds 25 ms of data: one row per frame and one 16-bit column per
        /// channel. Example: frameRate 10000 and nAcqChs 4096 give 250 frames, a 4096x250 image and
        /// 2,048,000 bytes per buffer.
        /// </summary>
        private void DefineAcqParameters()
        {
            // The capture window always starts at the origin; only width and height depend on the
            // settings.
            x = 0;
            y = 0;

            // Truncates toward zero. Any frameRate below 40 gives 0 frames, which makes
            // bytesPerBuffer 0 and the division below throw DivideByZeroException.
            int frames = (int)(frameRate * 0.025);
            // The frame count is stored twice: here as Int32 and below as the 16-bit height.
            nFramesPerBuffer = frames;

            // Channel count and frame count are narrowed to 16 bits because the frame grabber's
            // width and height are UInt16. Values above 65535 would wrap silently.
            UInt16 hW = (UInt16)nAcqChs;
            width = hW;

            UInt16 hH = (UInt16)frames;
            height = hH;

            videoFormat = LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_64x64;

            // Two bytes per sample, matching the RAW16 format chosen above. If videoFormat
            // changes, this factor must change too; ConvertBytePerPixel gives the size for each
            // format.
            int bytesPerBuffer = hH * hW * 2;
            nBytesPerBuffer = bytesPerBuffer;
            // Normal capture mode is fixed here; nothing in this method depends on the mode
            // chosen.
            captureMode = LnrdCaptureModeEnum.LNRD_NORMAL_MODE;

            // Integer division, so any leftover part of the camera buffer is left unused. Example:
            // an 8,000,000-byte buffer with 2,048,000-byte buffers gives 3.
            UInt32 numBufferLnrd = (UInt32)(leonardoCam1Buffersize / bytesPerBuffer);
            // The local of the same name shadows the field. The cap below tests the local, and it
            // writes the field only when the limit is exceeded. A buffer size smaller than one
            // capture buffer gives 0.
            this.numBufferLnrd = numBufferLnrd;

            // Cap the number of buffers in the Leonardo circular buffer to 80
            if (numBufferLnrd > 80)
            {
                this.numBufferLnrd = 80;
            }

            // Only one host-side buffer is configured, whatever the Leonardo count.
            numBufferHost = 1;

            captureTrigger = LnrdCaptureTriggerEnum.LNRD_SOFTWARE_TRIGGER;

            skip = 0;

            useMips = false;
            calculateThreshold = false;
            // This is the only recovery counter reset here. bufferNumberToRecover and
            // captureFrameToRecover keep whatever values they had.
            bufferHostNumberToRecover = 0;
        }

        #region Camp related methods

        /// <summary>
        /// Maps the numeric gain to a small code and sends it in the first data byte. Example:
        /// gainAmplifier 8 sends code 2, while 2 or 32 fall to the default code 0. The result is
        /// reported as DEFAULT on failure and NO_ERROR on success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetGainFPGA()
        {
            // Cleared first, so an exception thrown before any report does not leave an earlier
            // call's error in place.
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            sbyte gainCode = 0;
            switch (gainAmplifier)
            {
                case 4:
                    gainCode = 1;
                    break;
                case 8:
                    gainCode = 2;
                    break;
                case 16:
                    gainCode = 3;
                    break;
                default:
                    gainCode = 0;
                    break;
            }

            // The gain code goes in the first data byte; the other two are 0.
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_GAIN, gainCode, 0, 0))
            {
                ReportMessage("SetGainFPGA() - Set Gain failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("SetGainFPGA() - Set Gain successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Removes every ROI on the device with one command. The rois field is not touched, so
        /// SetRoiFPGA can add it again afterwards.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ResetRoiFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_REMOVE_ALL_ROI, 0, 0, 0))
            {
                ReportMessage("ResetRoiFPGA() - Reset ROI failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("ResetRoiFPGA() - Reset ROI successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Sends one ADD_ROI command per element of rois, in array order, with no reset first. The
        /// loop returns at the first failure, so ROIs already sent remain on the device. An empty
        /// array sends nothing and reports success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetRoiFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR; //clear error flag

            for (int i = 0; i < rois.Length; ++i)
            {
                // Packs column into the bits above bit 6 and row into the low 6 bits, so rows
                // range 0..63. Convert.ToSByte throws OverflowException for values above 127. The
                // outer cast keeps only the low 8 bits of the packed value.
                sbyte byteStart = (sbyte)((Convert.ToSByte(rois[i].startCol) << 6) | Convert.ToSByte(rois[i].startRow));
                // Example: stopCol 1 and stopRow 5 give (1 << 6) | 5 = 69. Column 2 gives 128,
                // which the sbyte cast reads as -128 with the bits kept. Column 4 gives 256, whose
                // low 8 bits are all zero.
                sbyte byteStop = (sbyte)((Convert.ToSByte(rois[i].stopCol) << 6) | Convert.ToSByte(rois[i].stopRow));

                // The start byte goes in the first data slot and the stop byte in the second.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ADD_ROI, byteStart, byteStop, 0))
                {
                    ReportMessage("SetRoiFPGA() - Set ROI failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
            }

            ReportMessage("SetRoiFPGA() - Set ROI successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }


        /// <summary>
        /// On legacy firmware this sends only the output flag taken from dataType. Otherwise it
        /// computes a first-order Butterworth high-pass with IPP, converts the taps to fixed point,
        /// writes five coefficient registers in a fixed order, and then sends the output flag. If
        /// no cutoff is set on non-legacy firmware, it returns true without sending anything.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FilterFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            sbyte useIir;

            if (isLegacyFirmware)
            {
                // Example: dataType 3 sends 0x40 and dataType 0 sends 0x00. Any nonzero value
                // gives the same flag.
                useIir = (sbyte)(dataType != 0 ? 0x40 : 0x00);
            }
            else
            {
                // do not set anything if not defined
                if (!hpCutOffFrequency.HasValue) return true;

                // High pass IIR filter
                double[] highpass = new double[4];
                // The cutoff is normalised by the sample rate. SetFilter has already ensured that
                // frameRate is nonzero and that the cutoff is below frameRate/2, so the ratio is
                // in (0, 0.5) unless frameRate changed afterwards.
                IppWrap.Ipp.ippsIIRGenHighpass_64f((double)hpCutOffFrequency.Value / (float)frameRate, 0.0, 1, highpass, IppWrap.IppsIIRFilterType.ippButterworth);
                // Order 1 produces a four-element tap array. Elements 0, 1 and 3 are read and
                // element 2 is not.
                var zc1 = highpass[0];
                var bco1 = highpass[1];
                var aco2 = highpass[3];
                // Coefficients are scaled by 32768 into signed 16-bit fixed point. A value of
                // exactly 1.0 rounds to 32768, which wraps to -32768 in the short cast.
                var zc3 = (short)Math.Round(aco2 * 32768.0);
                var zc1_2 = (short)Math.Round(zc1 * 32768.0);
                var bco1_2 = (short)Math.Round(bco1 * 32768.0);
                // bco2 is derived in double precision from the unrounded taps. The two ratios
                // below are scaled by 8 rather than 32768, so they carry only 3 fractional bits.
                var bco2 = bco1 - aco2 * zc1;
                // Example: a ratio bco1/bco2 of 0.97 gives round(7.76) = 8. Because only 3
                // fractional bits are kept, ratios closer than 0.125 send the same value.
                var ac1 = (short)Math.Round((bco1 / bco2) * 8.0);
                var bc2 = (short)Math.Round((aco2 / bco2) * 8.0);

                // Each 16-bit coefficient is sent high byte first, then low byte; the sbyte casts
                // keep the low 8 bits of each part. All five writes use the same pattern and the
                // same failure text.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_ZC3, (sbyte)(zc3 >> 8), (sbyte)zc3, 0))
                {
                    ReportMessage("FilterFPGA() - Set coefficients failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                // Registers are written in the order ZC3, ZC1, BC1, AC1, BC2. A failure partway
                // leaves the earlier registers already written on the device.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_ZC1, (sbyte)(zc1_2 >> 8), (sbyte)zc1_2, 0))
                {
                    ReportMessage("FilterFPGA() - Set coefficients failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_BC1, (sbyte)(bco1_2 >> 8), (sbyte)bco1_2, 0))
                {
                    ReportMessage("FilterFPGA() - Set coefficients failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_AC1, (sbyte)(ac1 >> 8), (sbyte)ac1, 0))
                {
                    ReportMessage("FilterFPGA() - Set coefficients failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_BC2, (sbyte)(bc2 >> 8), (sbyte)bc2, 0))
                {
                    ReportMessage("FilterFPGA() - Set coefficients failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }

                // In non-legacy mode the output flag is always 0x00; the filter itself is carried
                // by the coefficients just sent.
                useIir = 0x00;
            }

            // The flag goes in the second data byte; the first stays 0.
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_FILTER_AND_DATA_OUTPUT, 0, useIir, 0))
            {
                ReportMessage("FilterFPGA() - Set filter and data output failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("FilterFPGA()- Set filter and data output successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }


        /// <summary>
        /// Sends one trim command and reports DEFAULT on failure or NO_ERROR on success. No field
        /// affects the value sent.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool TrimFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // The trim value comes from the Command enum cast to a byte, so it has to fit in a
            // signed byte.
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_TRIM, (sbyte)Command.CMD_CALIMPEDANCE_VALUE, 0, 0))
            {
                ReportMessage("TrimFPGA() - Trimming failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("TrimFPGA() - Trimming successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        #endregion

        #region FPGA related methods

        /// <summary>
        /// Fixed 75 MHz clock. All frame-rate figures below scale with this value.
        /// </summary>
        private int GetFpgaClockFrequency()
        {
            return 75000000;
        }

        /// <summary>
        /// Models how many FPGA clock cycles one frame scan takes for the given ROIs. It accepts at
        /// most 4 ROIs and a frameRateDivider of 1, 2, 4 or 8, and throws ArgumentException
        /// otherwise. Note that it reads the frameRateDivider field, not a parameter. Example: a
        /// single 64x64 ROI costs 64*(64*35+21)+3 = 144707, plus 4 = 144711 cycles.
        /// </summary>
        private int GetFpgaClockCyclesPerFrame(IdeaRoi[] rois)
        {
            if (rois.Length <= 4)
            {
                switch (frameRateDivider)
                {
                    case 1:
                    case 2:
                    case 4:
                    case 8:
                        {
                            int cycles = 0;
                            for (int i = 0; i < rois.Length; ++i)
                            {
                                // Bounds are inclusive. Example: startCol 0 and stopCol 31 give w
                                // = 32, and startRow 10 and stopRow 10 give h = 1.
                                int w = rois[i].stopCol - rois[i].startCol + 1;
                                int h = rois[i].stopRow - rois[i].startRow + 1;
                                // 35 cycles per column, 21 per row and 3 per ROI are the cost
                                // constants of this model. Bounds are inclusive, so start == stop
                                // counts as one row or column.
                                cycles += h * (w * 35 + 21) + 3;
                            }
                            // An empty ROI array passes the guards and returns only the 4 fixed
                            // cycles.
                            return cycles + 4; //up to 4 ROIs allowed
                        }
                }
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Converts a calibration interval in milliseconds into a whole number of frames, then
        /// computes the rate. The clock/cycles division is integer, so it truncates before the
        /// millisecond scaling. Example: 144711 cycles give 518 frames per second, and 1000 ms
        /// gives 518 frames.
        /// </summary>
        public int ComputeAcqFrameRate(IdeaRoi[] rois, int frameRateDivider, float calIntervalMs)
        {
            // The parenthesised division is integer: 75,000,000 / 144711 = 518, not 518.27.
            var frameCount = (int)((GetFpgaClockFrequency() / GetFpgaClockCyclesPerFrame(rois)) * (calIntervalMs / 1000.0));
            // Both overloads validate the frameRateDivider field through
            // GetFpgaClockCyclesPerFrame but divide by the parameter. The field must therefore
            // hold 1, 2, 4 or 8 even when another divider is passed. A calIntervalMs of 0 gives
            // frameCount 0, and then the result is round(0 - 40) = -40.
            return ComputeAcqFrameRate(rois, frameRateDivider, frameCount);
        }

        /// <summary>
        /// Divides the cycles spent over one calibration interval (scan plus 308 calibration cycles
        /// per frame, plus 3297 start-up cycles) into the clock, then divides by the rate divider.
        /// Example: 518 frames with 144711 cycles give 38,850,000,000 / 75,123,139 ≈ 517.15 Hz.
        /// </summary>
        private int ComputeAcqFrameRate(IdeaRoi[] rois, int frameRateDivider, int calIntervalFrames)
        {
            const int calCyclesPerFrame = 308;
            const int initCycles = 3297;
            // The arithmetic is in double, so large products do not overflow Int32. Example: 518 *
            // 75,000,000 is 38,850,000,000, well past Int32.MaxValue. With divider 2 the earlier
            // example gives about 258.57, which becomes 219.
            var tmp = ((double)calIntervalFrames * (double)GetFpgaClockFrequency()) /
                ((double)((GetFpgaClockCyclesPerFrame(rois) + calCyclesPerFrame) * calIntervalFrames + initCycles)) /
                frameRateDivider;
            // Algebraically this equals round(tmp - 40): the expression subtracts one 25 ms step
            // in kHz units. Example: 517.15 becomes 477.
            return (int)(Math.Round((tmp / 1000 * 25 - 1) * 1000 / 25));
        }
        #endregion

        #region Log


        /// <summary>
        /// Always records the error code, so ideaErrorCode reflects the last reported message. When
        /// inhibitMsgReport is set, only error messages reach the callback. callbackDelegateMessage
        /// must be assigned before any report, or this throws NullReferenceException.
        /// </summary>
        internal void ReportMessage(string msg, IdeaErrorCode error)
        {
            // Recorded before the inhibit check, so suppressed informational messages still reset
            // the code to NO_ERROR.
            ideaErrorCode = error;
            if (!inhibitMsgReport || error != IdeaErrorCode.NO_ERROR)
            {
                callbackDelegateMessage(msg);
            }
        }

        /// <summary>
        /// Always reports as NO_ERROR, so inhibitMsgReport suppresses every message sent through
        /// this overload.
        /// </summary>
        internal void ReportMessage(string msg)
        {
            ReportMessage(msg, IdeaErrorCode.NO_ERROR);
        }
        #endregion

        #region General methods

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLeonardoOpen()
        {
            // Open means the handle is anything other than the UInt32.MaxValue sentinel.
            return !(leonardoHandle == UInt32.MaxValue);
        }

        /// <summary>
        /// Calls the library release whether or not a handle is open; it does not test
        /// leonardoHandle. CloseLeonardo calls it after a successful close.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReleaseLibrary()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // The raw status code is kept in ret so callers can inspect it after a false return.
            var result = Module1.LnrdReleaseLibrary();
            ret = result;
            if (result != (uint)LnrdFuncs.Error.LNRD_NOERROR)
            {
                // A nonzero status from the library maps to DEFAULT; the exact status stays in
                // ret.
                ReportMessage("ReleaseLibrary() - Error in Release Library.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("ReleaseLibrary() - Release Library successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Closing with no open handle is not an error and returns true. After a successful
        /// LnrdClose, the library is released as well.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CloseLeonardo()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            UInt32 handle = leonardoHandle;

            if (handle != UInt32.MaxValue)
            {
                // If LnrdClose fails, leonardoHandle keeps its value, so IsLeonardoOpen stays true
                // and a later CloseLeonardo tries the same handle again.
                var result = Module1.LnrdClose(handle);
                ret = result;

                if (result != (uint)LnrdFuncs.Error.LNRD_NOERROR)
                {
                    ReportMessage("CloseLeonardo() - Error in LnrdClose.", IdeaErrorCode.DEFAULT);
                    return false;
                }

                // The sentinel is restored before the library release. A failing release then
                // still leaves the manager marked as closed, and the next call will not close the
                // handle twice.
                leonardoHandle = UInt32.MaxValue;
                ReportMessage("CloseLeonardo() - Close Leonardo successfull.", IdeaErrorCode.NO_ERROR);

                // ReleaseLibrary resets ideaErrorCode and reports its own message. A failed
                // release therefore produces two DEFAULT reports, this method's one last.
                if (!this.ReleaseLibrary())
                {
                    ReportMessage("CloseLeonardo() - Error in Release Library.", IdeaErrorCode.DEFAULT);
                    return false;
                }

                ReportMessage("CloseLeonardo() - Release Library successfull.", IdeaErrorCode.NO_ERROR);
            }
            else ReportMessage("CloseLeonardo() - Leonardo not closed because the handle is invalid", IdeaErrorCode.NO_ERROR);

            return true;
        }

        /// <summary>
        /// Accepts null to clear the filter. A cutoff is accepted only if frameRate is nonzero and
        /// the cutoff is below frameRate / 2. Example: at frameRate 10000, 4999.9 passes and 5000
        /// is rejected. A rejection keeps the previous value. Neither path sends a command or
        /// reports a message; the device sees the change only when FilterFPGA runs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFilter(float? hpCutOffFrequency)
        {
            if (hpCutOffFrequency.HasValue && (frameRate == 0 || hpCutOffFrequency.Value >= ((float)frameRate) / 2.0f)
                ) return false;

            this.hpCutOffFrequency = hpCutOffFrequency;
            return true;
        }

        /// <summary>
        /// Only stores the flag. The next FilterFPGA or GetTemperatureVoltage call behaves
        /// differently, and nothing is sent to the device here.
        /// </summary>
        public void SetLegacyFirmware([MarshalAs(UnmanagedType.U1)] bool isLegacyFirmware)
        {
            this.isLegacyFirmware = isLegacyFirmware;
        }

        /// <summary>
        /// Sends a version request, then reads exactly 2 reply bytes as major and minor. Example:
        /// reply {2, 5} gives version 2.5. On any failure the out value stays 0.0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetHardwareVersion(out Version version)
        {
            // Assigned before any early return because C# requires an out parameter to be set on
            // every path.
            version = new Version(0, 0);
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            byte[] buffer = null;

            if (!SendFPGAMessage((int)Command.CMD_FPGA_HARDWARE_VERSION, 0, 0, 0))
            {
                ReportMessage("GetHardwareVersion() - Version request failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            if (!GetFPGAMessage(out buffer, 2))
            {
                ReportMessage("GetHardwareVersion() - Getting version failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            var mv = new Version(buffer[0], buffer[1]);
            version = mv;

            string mbl = "GetHardwareVersion() - Successful! Hardware Version: " + version.Major + "." + mv.Minor;
            ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
            return true;
        }


        /// <summary>
        /// Reads 8 reply bytes as four 16-bit fields, each high byte first. Example: {0, 1, 0, 3,
        /// 0, 0, 0, 12} gives 1.3.0.12. Each field is at most 65535, so the Version constructor
        /// never sees a negative part. On failure the out value stays 0.0.0.0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFirmwareVersion(out Version version)
        {
            version = new Version(0, 0, 0, 0);
            ideaErrorCode = IdeaErrorCode.NO_ERROR;
            byte[] buffer = null;

            if (!SendFPGAMessage((int)Command.CMD_FPGA_FIRMWARE_VERSION, 0, 0, 0))
            {
                ReportMessage("GetFirmwareVersion() - Version request failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            if (!GetFPGAMessage(out buffer, 8))
            {
                ReportMessage("GetFirmwareVersion() - Getting version failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            // Each pair combines as high * 256 + low. Example: bytes 1 and 2 give 258.
            var major = buffer[0] * 256 + buffer[1];
            var minor = buffer[2] * 256 + buffer[3];
            var build = buffer[4] * 256 + buffer[5];
            var revision = buffer[6] * 256 + buffer[7];
            var bl = new Version(major, minor, build, revision);
            version = bl;

            string mbl = "GetFirmwareVersion() - Successful! Firmware Version: " + version.Major + "." + version.Minor + "." + version.Build + "." + bl.Revision;
            ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Returns true only when GetBioCamVersion succeeds and yields a non-null version that
        /// BioCamVersion.IsEmpty does not report as empty. Any failure reads as "not available".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFPGAavailable()
        {
            ValueType version = null;
            return GetBioCamVersion(out version) && version != null && !BWCommon.BioCamVersion.IsEmpty((BWCommon.BioCamVersion)version);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFrameRateDividerFPGA()
        {
            return true;
        }

        /// <summary>
        /// The value -1 sends the remove command with all-zero data bytes. Any other value sends
        /// the add command with the address split high byte first. Example: 300 (0x012C) sends high
        /// 1 and low 44.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSystemCh()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            sbyte byteLow = 0;
            sbyte byteHigh = 0;

            var systemCh = systemChannelOutputAddress;
            sbyte command;


            if (systemCh == -1)
            {
                // Assigning the constant int to an sbyte compiles only because the Command value
                // fits in -128..127. A value outside that range would fail to build.
                command = (int)Command.CMD_FPGA_REMOVE_SYCH_OUT;
            }
            else
            {
                command = (int)Command.CMD_FPGA_ADD_SYCH_OUT;
                byteHigh = (sbyte)(systemCh >> 8);
                byteLow = (sbyte)systemCh;
            }

            if (!SendFPGAMessageAndWaitForExecution(command, byteHigh, byteLow, 0))
            {
                ReportMessage("SetSystemCh() - Set the system channel failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("SetSystemCh() - Set the system channel successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Always resets all analog settings first, then applies the single mode chosen by
        /// analogIOSetting. For modes 1 to 3 it then adds or removes the system-channel routing. A
        /// setting outside 1 to 4 leaves the analog I/O reset and still reports success. A failure
        /// after the reset returns false with the device reset and only partly configured.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetAnalogIO()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // Reset analog output
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ANALOG_RESET_ALL, 0, 0, 0))
            {
                ReportMessage("SetAnalogIO() - Reset the analog I/O failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            switch (analogIOSetting)
            {
                case 1: // Record Input
                    {
                        if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ADD_ANALOGINPUT, 0, 0, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the analog channel input failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }
                        break;
                    }
                case 2: // Stim trigger
                    {
                        // The byte's bit pattern is kept, so address 200 is sent as -56.
                        sbyte stimAddress = (sbyte)stimChannelAddress;
                        if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ADD_STIMSELECT, stimAddress, 0, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the stimulation channel failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }
                        break;
                    }
                case 3: // Camera trigger
                    {
                        sbyte byteLow = 0;
                        sbyte byteHigh = 0;

                        var trigDelay = analogTrigDelay;
                        // The 16-bit delay is split high byte first. Delay, then level, then
                        // TRIG_ON is the order used, so the trigger is armed only after both are
                        // set.
                        byteHigh = (sbyte)(trigDelay >> 8);
                        byteLow = (sbyte)trigDelay;

                        if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ADD_TRIG_DELAY, byteHigh, byteLow, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the trigger dalay failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }

                        // The trigger level is a fixed Command constant, not a field, so every
                        // camera-trigger setup uses the same level.
                        if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_ADD_TRIG_LEVEL, (sbyte)Command.CMD_VOLT_TRIGLEVEL_VALUE, 0, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the trigger level failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }

                        if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_TRIG_ON, 0, 0, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the trigger on failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }
                        break;
                    }
                case 4: // Channel Output
                    {
                        sbyte byteLow = 0;
                        sbyte byteHigh = 0;

                        var output = analogChannelOutput;
                        byteHigh = (sbyte)(output >> 8);
                        byteLow = (sbyte)output;
                        // The same compile-time range rule as in SetSystemCh applies to this
                        // constant assignment.
                        sbyte command = (int)Command.CMD_FPGA_ADD_CH_OUTPUT;

                        if (!SendFPGAMessageAndWaitForExecution(command, byteHigh, byteLow, 0))
                        {
                            ReportMessage("SetAnalogIO() - Set the channel output failed.", IdeaErrorCode.DEFAULT);
                            return false;
                        }
                        break;
                    }
            }

            // Only the input, stim and camera-trigger modes route a system channel to the analog
            // output; channel-output mode (4) skips this step. -1 removes the routing, any other
            // value adds it.
            if (analogIOSetting == 1 || analogIOSetting == 2 || analogIOSetting == 3)
            {
                sbyte byteLow = 0;
                sbyte byteHigh = 0;

                var systemCh = analogIOSystemChannelOutputAddress;

                sbyte command;
                if (systemCh == -1)
                {
                    command = (int)Command.CMD_FPGA_ANALOG_REMOVE_SYSCH;
                }
                else
                {
                    command = (int)Command.CMD_FPGA_ANALOG_ADD_SYSCH;
                    byteHigh = (sbyte)(systemCh >> 8);
                    byteLow = (sbyte)systemCh;
                }

                if (!SendFPGAMessageAndWaitForExecution(command, byteHigh, byteLow, 0))
                {
                    ReportMessage("SetAnalogIO() - Set the system channel output failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
            }

            ReportMessage("SetAnalogIO() - Set the analog I/O successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Chooses between two commands on nSamples. Zero sends
        /// CMD_FPGA_SET_SKIP_SAMPLES_CAIBRATION with all-zero data bytes. Any other count sends
        /// CMD_FPGA_UNSET_SKIP_SAMPLES_CAIBRATION with the count in the first data byte. Counts
        /// above 127 keep their bit pattern as a negative sbyte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSkipSamplesOnCalibration(Byte nSamples)
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // Disable skipping samples during calibration
            if (nSamples == 0)
            {
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_SKIP_SAMPLES_CAIBRATION, (sbyte)0, (sbyte)0, (sbyte)0))
                {
                    ReportMessage("SetSkipSamplesOnCalibration() - Disable skipping samples during calibration failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
            }
            else  // Enable skipping samples during calibration
            {
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_UNSET_SKIP_SAMPLES_CAIBRATION, (sbyte)nSamples, (sbyte)0, (sbyte)0))
                {
                    ReportMessage("SetSkipSamplesOnCalibration() - Enable skipping samples during calibration failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
            }

            ReportMessage("SetSkipSamplesOnCalibration() - Set skipping samples during calibration successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }


        /// <summary>
        /// Chooses the command from isAluminumChip and sends it with all-zero data bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetReferenceOffset()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            //reference offset
            var reference = isAluminumChip ? (int)Command.CMD_FPGA_SET_REFERENCE_OFFSET_ALUMINUM : (int)Command.CMD_FPGA_SET_REFERENCE_OFFSET_TITANIUM;
            // The int is narrowed at run time. In the default unchecked context only its low 8
            // bits are kept.
            if (!SendFPGAMessageAndWaitForExecution((sbyte)reference, (sbyte)0, (sbyte)0, (sbyte)0))
            {
                ReportMessage("SetReferenceOffset() - Set reference offset failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("SetReferenceOffset() - Set reference offset successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Sends one reset command with no data and reports the outcome. No fields change here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ResetFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_RESET, 0, 0, 0))
            {
                ReportMessage("ResetFPGA() - Reset FPGA failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("ResetFPGA() - Reset FPGA successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Sends one stop command with no data and reports the outcome. No fields change here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool StopFPGA()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_STOP, 0, 0, 0))
            {
                ReportMessage("StopFPGA() - Stop FPGA failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("StopFPGA() - Stop FPGA successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Unlike the setters, this does not clear ideaErrorCode and reports nothing on success.
        /// After a failed send, status is null. After a failed read, it holds whatever
        /// GetFPGAMessage assigned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFPGAStatus(out byte[] status)
        {
            if (!SendFPGAMessage((int)Command.CMD_FPGA_GET_STATUS, 0, 0, 0))
            {
                ReportMessage("GetFPGAStatus() - Error in getting the FPGA status.", IdeaErrorCode.DEFAULT);
                status = null;
                return false;
            }
            if (!GetFPGAMessage(out status, 1))
            {
                ReportMessage("GetFPGAStatus() - Error in getting the FPGA status.", IdeaErrorCode.DEFAULT);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A failed status read also returns false, so callers cannot tell a communication error
        /// from a disabled control loop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTemperatureControlEnabled()
        {
            byte[] tBool = null;
            if (!GetFPGAStatus(out tBool))
            {
                return false;
            }
            // The first status byte is the flag; any nonzero value counts as enabled.
            return tBool[0] != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EnableTemperatureControl(UInt16 temp)
        {
            // The voltage is set only if enabling succeeded, because && short-circuits.
            return EnableTemperatureControl() && SetTemperatureVoltage(temp);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EnableTemperatureControl()
        {
            // Disables first and then enables, so the control loop restarts even if it was already
            // running.
            ideaErrorCode = IdeaErrorCode.NO_ERROR;
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_TEMPCONTROL_DISABLE, 0, 0, 0))
            {
                ReportMessage("EnableTemperatureControl() - Temperature control disabling failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_TEMPCONTROL_ENABLE, 0, 0, 0))
            {
                ReportMessage("EnableTemperatureControl() - Temperature control enabling failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("EnableTemperatureControl() - Temperature control enable successfully.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Sends only the disable command. Unlike EnableTemperatureControl, it is not paired with a
        /// second step.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DisableTemperatureControl()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;
            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_TEMPCONTROL_DISABLE, 0, 0, 0))
            {
                ReportMessage("DisableTemperatureControl() - Temperature control disabling failed.", IdeaErrorCode.DEFAULT);
                return false;
            }
            ReportMessage("DisableTemperatureControl() - Temperature control disabling successful.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetTemperatureVoltage(ref UInt16 temp)
        {
            // Legacy firmware reports success without a reading and leaves temp as it was on
            // entry.
            if (isLegacyFirmware)
            {
                return true;
            }

            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            byte[] buffer = null;

            if (!SendFPGAMessage((int)Command.CMD_FPGA_GET_TEMPVOLTAGE, 0, 0, 0))
            {
                ReportMessage("GetTemperatureVoltage() - Temperature request failed.", IdeaErrorCode.DEFAULT);
                return false;
            }
            if (!GetFPGAMessage(out buffer, 2))
            {
                ReportMessage("GetTemperatureVoltage() - Getting temperature failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            // Combines the two bytes as high*256 + low, matching how SetTemperatureVoltage splits the value.
            UInt16 us = (UInt16)(buffer[0] * 256 + buffer[1]);
            // Example: reply {1, 244} gives 1 * 256 + 244 = 500.
            temp = us;

            string mbl = "GetTemperatureVoltage() - Temperature reading successfull. Value : " + Convert.ToString(us);
            ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Splits the value high byte first into the first two data slots. Example: 500 (0x01F4)
        /// sends high 1 and low -12, the sbyte form of 244.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetTemperatureVoltage(UInt16 temp)
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            sbyte byteLow = 0;
            sbyte byteHigh = 0;

            var tempReq = temp;
            byteHigh = (sbyte)(tempReq >> 8);
            byteLow = (sbyte)tempReq;

            if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_SET_TEMPVOLTAGE, byteHigh, byteLow, 0))
            {
                ReportMessage("SetTemperatureVoltage() - Temperature set failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            // Casting back to byte shows the unsigned bit patterns. Example: 500 logs as "00000001
            // 11110100".
            string s1 = Convert.ToString((byte)byteHigh, 2).PadLeft(8, '0') + " " + Convert.ToString((byte)byteLow, 2).PadLeft(8, '0');
            string mbl = "SetTemperatureVoltage() - Temperature set successfull. " + s1;
            ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
            return true;
        }

        /// <summary>
        /// Uses SendFPGAMessage rather than the waiting variant, so success means the send call
        /// succeeded. The three data bytes are check constants from Command. The log text uses the
        /// name EraseFirmware.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ErasingFirmwareStart()
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;
            if (!SendFPGAMessage((int)Command.CMD_FPGA_BOOTING, (int)Command.CMD_BOOT_CHECK1_LOW, (int)Command.CMD_BOOT_CHECK1_HIGH, (int)Command.CMD_BOOT_CHECK2))
            {
                ReportMessage("EraseFirmware() - Erasing did not start.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("EraseFirmware() - Erasing started.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        #endregion

        #region Camera related methods

        /// <summary>
        /// Bytes per pixel for each video format. Unlisted formats return 0, so any caller that
        /// sizes or divides by the result must handle 0.
        /// </summary>
        public Int32 ConvertBytePerPixel(LnrdVideoFormatEnum cl_mode)
        {
            switch (cl_mode)
            {
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_JPEG:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y8_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_YUV411_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y8_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y8_800x800:
                    return 1;

                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_YUV422_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y16_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_YUV422_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y16_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y16_800x800:
                // RAW16_64x64, the format DefineAcqParameters selects, is in this 2-byte group.
                // That matches the factor of 2 used there.
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_64x64:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_32x32:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_16x16:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_72x72:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW16_72x22:
                    return 2;

                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RGB_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_YUV444_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RGB_800x800:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RGB_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_YUV444_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y32_800x800:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y32_640x480:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_Y32_1280x1024:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW24_64x64:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW24_32x32:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW24_16x16:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW24_72x72:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW32_64x64:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW32_32x32:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW32_16x16:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW32_72x72:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW32_72x22:
                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RAW24_72x22:
                    return 4;

                case LnrdVideoFormatEnum.LNRD_VIDEO_FORMAT_RGB_1600x1200:
                    return 5;
                default:
                    return 0;
            }
        }
        #endregion

        #region Wavelet methods

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetWaveletMode([MarshalAs(UnmanagedType.U1)] bool DefaultParam,
             int ConstH0_low, int ConstH0_high,
             int H0_0, int H0_1, int H0_2, int H0_3, int H0_4, int H0_5, int H0_6, int H0_7, int H0_8, int H0_9, int H0_10, int H0_11, int H0_12, int H0_13,
             int ConstH1_low, int ConstH1_high,
             int H1_0, int H1_1, int H1_2, int H1_3, int H1_4, int H1_5, int H1_6, int H1_7, int H1_8, int H1_9, int H1_10, int H1_11, int H1_12, int H1_13)
        {
            return true;
        }

        /// <summary>
        /// With false it sends nothing and returns true. With true it sends the default-parameter
        /// command, then 32 coefficient commands in a fixed order: the H0 and H1 low and high
        /// constants, then H0_0 to H0_13 and H1_0 to H1_13. It stops at the first failure, leaving
        /// the earlier values on the device.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetWaveletMode([MarshalAs(UnmanagedType.U1)] bool DefaultParam)
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            if (DefaultParam)
            {
                // Each successful step reports a NO_ERROR message listing the command number and
                // its three data bytes. With inhibitMsgReport set, all of these are suppressed.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_DEFAULT_PARAMETER, 0, 0, 0))
                {
                    ReportMessage("SetWaveletMode() - Set Wavelet mode failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set Wavelt mode successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_DEFAULT_PARAMETER) + " " + Convert.ToString(0) + " " + Convert.ToString(0) + " " + Convert.ToString(0);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                // Each tap is sent as three signed bytes in the command's data slots. The same
                // byte values are repeated in the log text, so any change must be made in both
                // places.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_LOW_CONSTANT, -88, 0, 0))
                {
                    ReportMessage("SetWaveletMode() - Set h0 low constant failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0 low constant successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_LOW_CONSTANT) + " " + Convert.ToString(-88) + " " + Convert.ToString(0) + " " + Convert.ToString(0);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_HIGH_CONSTANT, 5, -88, 39))
                {
                    ReportMessage("SetWaveletMode() - Set h0 high constant failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0 high constant successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_HIGH_CONSTANT) + " " + Convert.ToString(5) + " " + Convert.ToString(-88) + " " + Convert.ToString(39);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_LOW_CONSTANT, -2, 0, 0))
                {
                    ReportMessage("SetWaveletMode() - Set h1 low constant failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1 low constant successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_LOW_CONSTANT) + " " + Convert.ToString(-2) +
                      " " + Convert.ToString(0) + " " + Convert.ToString(0);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                // Three bytes of -1 are the all-ones bit pattern in each slot.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_HIGH_CONSTANT, -1, -1, -1))
                {
                    ReportMessage("SetWaveletMode() - Set h1 high constant failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }

                else
                {
                    string mbl = "SetWaveletMode() - Set h1 high constant successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_HIGH_CONSTANT) + " " + Convert.ToString(-1) +
                        " " + Convert.ToString(-1) + " " + Convert.ToString(-1);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                // The fourteen H0 taps follow in index order, each with its own command, three
                // data bytes and matching log text.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_0, -128, 87, -31))
                {
                    ReportMessage("SetWaveletMode() - Set h0_0 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_0 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_0) + " " + Convert.ToString(-128) +
                        " " + Convert.ToString(87) + " " + Convert.ToString(-31);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_1, 127, -35, -82))
                {
                    ReportMessage("SetWaveletMode() - Set h0_1 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }

                else
                {
                    string mbl = "SetWaveletMode() - Set h0_1 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_1)
                         + " " + Convert.ToString(127) + " " + Convert.ToString(-35) + " " + Convert.ToString(-82);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_2, 126, 97, -17))
                {
                    ReportMessage("SetWaveletMode() - Set h0_2 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_2 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_2)
                        + " " + Convert.ToString(126) + " " + Convert.ToString(97) + " " + Convert.ToString(-17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_3, -125, -25, -17))
                {
                    ReportMessage("SetWaveletMode() - Set h0_3 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_3 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_3)
                        + " " + Convert.ToString(-125) + " " + Convert.ToString(-25) + " " + Convert.ToString(-17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_4, -120, -80, -75))
                {
                    ReportMessage("SetWaveletMode() - Set h0_4 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_4 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_4)
                        + " " + Convert.ToString(-120) + " " + Convert.ToString(-80) + " " + Convert.ToString(-75);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_5, 121, -88, 65))
                {
                    ReportMessage("SetWaveletMode() - Set h0_5 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_5 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_5)
                        + " " + Convert.ToString(121) + " " + Convert.ToString(-88) + " " + Convert.ToString(65);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_6, -126, 59, -124))
                {
                    ReportMessage("SetWaveletMode() - Set h0_6 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_6 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_6)
                        + " " + Convert.ToString(-126) + " " + Convert.ToString(59) + " " + Convert.ToString(-124);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_7, -60, -98, -3))
                {
                    ReportMessage("SetWaveletMode() - Set h0_7 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_7 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_7)
                        + " " + Convert.ToString(-60) + " " + Convert.ToString(-98) + " " + Convert.ToString(-3);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_8, -30, 70, 26))
                {
                    ReportMessage("SetWaveletMode() - Set h0_8 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_8 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_8)
                         + " " + Convert.ToString(-30) + " " + Convert.ToString(70) + " " + Convert.ToString(26);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_9, -92, -15, -47))
                {
                    ReportMessage("SetWaveletMode() - Set h0_9 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_9 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_9)
                         + " " + Convert.ToString(-92) + " " + Convert.ToString(-15) + " " + Convert.ToString(-47);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_10, 110, 18, -17))
                {
                    ReportMessage("SetWaveletMode() - Set h0_10 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_10 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_10)
                        + " " + Convert.ToString(110) + " " + Convert.ToString(18) + " " + Convert.ToString(-17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_11, 114, 51, 87))
                {
                    ReportMessage("SetWaveletMode() - Set h0_11 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_11 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_11)
                        + " " + Convert.ToString(114) + " " + Convert.ToString(51) + " " + Convert.ToString(87);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_12, -128, -125, 104))
                {
                    ReportMessage("SetWaveletMode() - Set h0_12 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h0_12 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_12)
                         + " " + Convert.ToString(-128) + " " + Convert.ToString(-125) + " " + Convert.ToString(104);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_13, -127, 80, 120))
                {
                    ReportMessage("SetWaveletMode() - Set h0_13 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {

                    string mbl = "SetWaveletMode() - Set h0_13 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H0_13)
                        + " " + Convert.ToString(-127) + " " + Convert.ToString(80) + " " + Convert.ToString(120);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                // The fourteen H1 taps follow in the same pattern, again in index order.
                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_0, 126, -81, -120))
                {
                    ReportMessage("SetWaveletMode() - Set h1_0 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_0 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_0)
                        + " " + Convert.ToString(126) + " " + Convert.ToString(-81) + " " + Convert.ToString(-120);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_1, -128, -125, 104))
                {
                    ReportMessage("SetWaveletMode() - Set h1_1 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_1 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_1)
                        + " " + Convert.ToString(-128) + " " + Convert.ToString(-125) + " " + Convert.ToString(104);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_2, -115, -52, -87))
                {
                    ReportMessage("SetWaveletMode() - Set h1_2 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_2 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_2)
                         + " " + Convert.ToString(-115) + " " + Convert.ToString(-52) + " " + Convert.ToString(-87);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_3, 110, 18, -17))
                {
                    ReportMessage("SetWaveletMode() - Set h1_3 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_3 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_3)
                         + " " + Convert.ToString(110) + " " + Convert.ToString(18) + " " + Convert.ToString(-17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_4, 91, 14, 47))
                {
                    ReportMessage("SetWaveletMode() - Set h1_4 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_4 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_4)
                         + " " + Convert.ToString(91) + " " + Convert.ToString(14) + " " + Convert.ToString(47);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_5, -30, 70, 26))
                {
                    ReportMessage("SetWaveletMode() - Set h1_5 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_5 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_5)
                         + " " + Convert.ToString(-30) + " " + Convert.ToString(70) + " " + Convert.ToString(26);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_6, 59, 97, 3))
                {
                    ReportMessage("SetWaveletMode() - Set h1_6 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_6 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_6)
                         + " " + Convert.ToString(59) + " " + Convert.ToString(97) + " " + Convert.ToString(3);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_7, -126, 59, -124))
                {
                    ReportMessage("SetWaveletMode() - Set h1_7 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_7 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_7)
                         + " " + Convert.ToString(-126) + " " + Convert.ToString(59) + " " + Convert.ToString(-124);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_8, -122, 87, -65))
                {
                    ReportMessage("SetWaveletMode() - Set h1_8 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_8 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_8)
                         + " " + Convert.ToString(-122) + " " + Convert.ToString(87) + " " + Convert.ToString(-65);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_9, -120, -80, -75))
                {
                    ReportMessage("SetWaveletMode() - Set h1_9 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_9 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_9)
                         + " " + Convert.ToString(-120) + " " + Convert.ToString(-80) + " " + Convert.ToString(-75);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_10, 124, 24, 17))
                {
                    ReportMessage("SetWaveletMode() - Set h1_10 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {

                    string mbl = "SetWaveletMode() - Set h1_10 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_10)
                        + " " + Convert.ToString(124) + " " + Convert.ToString(24) + " " + Convert.ToString(17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_11, 126, 97, -17))
                {
                    ReportMessage("SetWaveletMode() - Set h1_11 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_11 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_11)
                         + " " + Convert.ToString(126) + " " + Convert.ToString(97) + " " + Convert.ToString(-17);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_12, -128, 34, 82))
                {
                    ReportMessage("SetWaveletMode() - Set h1_12 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_12 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_12)
                         + " " + Convert.ToString(-128) + " " + Convert.ToString(34) + " " + Convert.ToString(82);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                if (!SendFPGAMessageAndWaitForExecution((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_13, -128, 87, -31))
                {
                    ReportMessage("SetWaveletMode() - Set h1_13 failed.", IdeaErrorCode.DEFAULT);
                    return false;
                }
                else
                {
                    string mbl = "SetWaveletMode() - Set h1_13 successfull." + " " + Convert.ToString((int)Command.CMD_FPGA_WAVELET_SET_PARAM_H1_13)
                         + " " + Convert.ToString(-128) + " " + Convert.ToString(87) + " " + Convert.ToString(-31);
                    ReportMessage(mbl, IdeaErrorCode.NO_ERROR);
                }

                // Reached only after all 33 commands succeed.
                return true;
            }

            // The false path also returns true, so a true result does not show whether any command
            // was sent.
            return true;

        }
        #endregion

        #region Special Functions
        //Chip Test related methods
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetChipTestMode([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            // Cleared before the send, as in the other single-command setters.
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // The Command value is cast to sbyte for sending, so it must fit in a signed byte.
            int command = enabled ? (int)Command.CMD_FPGA_CHIP_TEST_MODE_ENABLE : (int)Command.CMD_FPGA_CHIP_TEST_MODE_DISABLE;

            // The command is narrowed at run time, so only its low 8 bits are sent. All three data
            // bytes are 0.
            if (!SendFPGAMessageAndWaitForExecution((sbyte)command, 0, 0, 0))
            {
                ReportMessage("SetChipTestMode() - Test mode set failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("SetChipTestMode() - Test mode set successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }

        #endregion

        #region Raw Data related methods
        /// <summary>
        /// Sends one command chosen from the flag, with all-zero data, and reports the outcome. No
        /// field records the current data mode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetRawDataMode([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            ideaErrorCode = IdeaErrorCode.NO_ERROR;

            // true selects CMD_FPGA_SET_DATA_RAW_MODE and false selects
            // CMD_FPGA_SET_DATA_NORMAL_MODE.
            int command = enabled ? (int)Command.CMD_FPGA_SET_DATA_RAW_MODE : (int)Command.CMD_FPGA_SET_DATA_NORMAL_MODE;

            // As in SetChipTestMode, the int command is narrowed to its low 8 bits before sending.
            if (!SendFPGAMessageAndWaitForExecution((sbyte)command, 0, 0, 0))
            {
                ReportMessage("SetRawDataMode() - Data mode set failed.", IdeaErrorCode.DEFAULT);
                return false;
            }

            ReportMessage("SetRawDataMode() - Data mode set successfull.", IdeaErrorCode.NO_ERROR);
            return true;
        }
        #endregion
    }
}
