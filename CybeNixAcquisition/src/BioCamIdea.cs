/*
 * Adapts the base BioCam driver to 1.x hardware with the BcConstLegacy constants. It pads commands
 * to four bytes, uses the low-speed port and derives frame timing from a fixed 75 MHz FPGA clock.
 * SetLegacyNoAckFirmware switches on a mode in which acknowledgement checks, the chip-mount and
 * temperature queries, ROI reset and channel-output selection return success without device
 * traffic, and filter setup sends one of six fixed constants. Chip-tag writes read the whole
 * 8-byte-aligned span, patch it in memory, write it back and verify it by reading it again.
 */
using CybeNix.Common;
using CybeNix.Diagnostic;
using System;

namespace CybeNix.Acquisition
{
    public class BioCamIdea : BioCamBase<BcConstLegacy>
    {
        public BioCamIdea() : base() { }

        /// <summary>
        /// Index 0–5 choosing the fixed filter constant in no-ack mode.
        /// </summary>
        private int legacyNoAckFilter;
        /// <summary>
        /// When set, the overrides below skip their device exchange and return success, or send the
        /// reduced filter command.
        /// </summary>
        private bool isLegacyNoAckFirmware;

        /// <summary>
        /// Enabling the mode also clears the cached version to BioCamVersion.Empty; disabling it
        /// leaves the version untouched.
        /// </summary>
        public void SetLegacyNoAckFirmware(bool isLegacyNoAckFirmware, int filter = 0)
        {
            this.isLegacyNoAckFirmware = isLegacyNoAckFirmware;
            legacyNoAckFilter = filter;
            if (isLegacyNoAckFirmware)
                bioCamVersion = BioCamVersion.Empty;            
        }

        /// <summary>
        /// In no-ack mode this reports a mounted chip and uncalVTemp stays -1; otherwise the base
        /// query overwrites it.
        /// </summary>
        protected override bool IsBioChipMounted(out double uncalVTemp)
        {
            uncalVTemp = -1;
            if (isLegacyNoAckFirmware)
                return true;
            return base.IsBioChipMounted(out uncalVTemp);
        }

        /// <summary>
        /// Short-circuits to true in no-ack mode and leaves tempV unchanged.
        /// </summary>
        protected override bool BcGetTemperatureVoltage(ref ushort tempV)
        {
            return isLegacyNoAckFirmware || base.BcGetTemperatureVoltage(ref tempV);
        }

        /// <summary>
        /// Commands longer than four bytes are rejected. Shorter ones are copied into a zero-filled
        /// four-byte array, so {c, p} goes out as {c, p, 0, 0}.
        /// </summary>
        protected override void BcSendCommand(params byte[] cmd)
        {
            if (cmd.Length > 4)
                throw new ArgumentException("BioCAM 1.X communication protocol allows only for four-bytes long commands.");
            if (cmd.Length < 4)
            {
                byte[] cmdOld = cmd;
                cmd = new byte[4];
                Array.Copy(cmdOld, cmd, cmdOld.Length);
            }
            base.BcSendCommand(cmd);
        }

        /// <summary>
        /// Ignores cmdLength and always waits as for a four-byte command, to match the padding in
        /// BcSendCommand.
        /// </summary>
        protected override void BcWaitOnCommand(int cmdLength, int msgLength = 0)
        {
            base.BcWaitOnCommand(4, msgLength);
        }

        protected override bool BcCheckCommandAck()
        {
            return isLegacyNoAckFirmware || base.BcCheckCommandAck();
        }

        protected override bool BcResetRoi()
        {
            if (isLegacyNoAckFirmware)
                return true;
            return base.BcResetRoi();
        }

        protected override bool BcSetSystemChOutput(int chAddress)
        {
            if (isLegacyNoAckFirmware)
                return true;
            return base.BcSetSystemChOutput(chAddress);
        }

        /// <summary>
        /// In no-ack mode both arguments are ignored. legacyNoAckFilter picks the filter constant,
        /// and the data type is raw when acqSettings has no high-pass cutoff and filtered
        /// otherwise.
        /// </summary>
        protected override bool BcSetFilterParams(double hpCutOffFrequency, double bcFrameRate)
        {
            if (isLegacyNoAckFirmware)
            {
                byte msgFilterType;
                // Values outside 0–5, such as -1 or 6, fall back to the same constant as 0.
                switch (legacyNoAckFilter)
                {
                    case 0: msgFilterType = bcConst.Msg_FILTER_CONST_758; break;
                    case 1: msgFilterType = bcConst.Msg_FILTER_CONST_1517; break;
                    case 2: msgFilterType = bcConst.Msg_FILTER_CONST_3034; break;
                    case 3: msgFilterType = bcConst.Msg_FILTER_CONST_6068; break;
                    case 4: msgFilterType = bcConst.Msg_FILTER_CONST_12136; break;
                    case 5: msgFilterType = bcConst.Msg_FILTER_CONST_24272; break;
                    default: msgFilterType = bcConst.Msg_FILTER_CONST_758; break;
                }
                return BcSendAndCheckCommand(bcConst.Cmd_SET_FILTER_MODE, msgFilterType,
                    acqSettings.HpCutOffFrequency == null ? bcConst.Msg_DATA_TYPE_RAW : bcConst.Msg_DATA_TYPE_FILTERED);
            }            
            return base.BcSetFilterParams(hpCutOffFrequency, bcFrameRate);
        }

        public override BcSerialPort BcSerialPort
        {
            get { return BcSerialPort.DefaultLowSpeed; }
        }

        /// <summary>
        /// Accepts 1.0 up to, but not including, 2.0: 1.5 passes and 2.0 fails.
        /// </summary>
        public override bool CheckHardwareVersion(BioCamVersion bioCamVersion)
        {
            return bioCamVersion.Hardware >= new Version(1, 0) && bioCamVersion.Hardware < new Version(2, 0);
        }

        protected override void ComputeAcqFrameRate(BcRoi[] rois, double acqDataChunkMs, BcFrameRateDivider frameRateDivider, int calIntervalFrames, out double bcFrameRate, out double hostFrameRate)
        {
            // Rejects integer values not declared in BcFrameRateDivider before they are used as a
            // divisor.
            if (!Enum.IsDefined(typeof(BcFrameRateDivider), frameRateDivider))
                throw new ArgumentException();
            const int cyclesOfStateAfterReset = 3601;
            const int cyclesForInternalReset = 301;
            const int cyclesAtNewFrameEvent = 3;
            const int cyclesMsgAck = 4;
            const int frReadoutCyclesOfML = cyclesOfStateAfterReset + cyclesMsgAck;
            const int frReadoutCyclesExceptML = cyclesAtNewFrameEvent + cyclesForInternalReset + cyclesMsgAck;
            int cyclesOfAFrame = GetFpgaClockCyclesPerFrame(rois);
            // One calibration interval spans calIntervalFrames frames. All but one frame add 308
            // readout cycles (3+301+4), and one frame adds 3605 (3601+4). With one frame of 63
            // cycles this gives 63+0+3605 = 3668.
            int cyclesForCalibration = calIntervalFrames * cyclesOfAFrame + (calIntervalFrames - 1) * frReadoutCyclesExceptML + frReadoutCyclesOfML;
            int fpgaClockFrequency = GetFpgaClockFrequency();
            // Frames per interval times clock, over cycles per interval, divided by the divider's
            // integer value. For example, 75e6/3668 ≈ 20447.1 before the divider is applied.
            bcFrameRate = (double)calIntervalFrames * (double)fpgaClockFrequency / cyclesForCalibration / (int)frameRateDivider;
            // Otherwise one frame is taken off every data chunk. At 7000 Hz with 50 ms chunks, 350
            // frames become 349, which gives 6980 Hz.
            if (DoesSupportFunc(BioCamFunc.LegacyNoAckFirmwareTrigger_noAckHardwareV1))
                hostFrameRate = bcFrameRate;
            else
                hostFrameRate = (bcFrameRate / 1.0e3 * acqDataChunkMs - 1) * 1.0e3 / acqDataChunkMs;
        }

        public override int GetFpgaClockFrequency()
        {
            return 75 * 1000000;
        }

        /// <summary>
        /// Allows at most four ROIs. Each ROI adds 3 + rows × (cols×14 + 42 + (cols−1)×21), and 4
        /// is added once. A 2×3 ROI gives 3 + 2×126 + 4 = 259, and an empty array gives 4.
        /// </summary>
        public override int GetFpgaClockCyclesPerFrame(BcRoi[] rois)
        {
            if (rois.Length > 4)
                throw new ArgumentException();
            const int cyclesAtNewFrameEvent = 3;
            const int cyclesMsgAck = 4;
            const int cyclesPerEachPixel = 33;
            const int cyclesSegDataAdvPerRowIdx = 10;
            const int cyclesSegAdvRowBegWrap = 19;
            const int cycleStatesDelayForMemCopyStream = 5;
            const int cyclesForFrParkIO = 4;
            int res = 0;
            for (int i = 0; i < rois.Length; i++)
            {
                // Bounds are inclusive, so startRow 0 and stopRow 1 give 2 rows.
                int rows = (rois[i].stopRow - rois[i].startRow + 1);
                int cols = (rois[i].stopCol - rois[i].startCol + 1);
                res += cyclesAtNewFrameEvent 
                    + rows * ( 
                         cols * (cyclesSegDataAdvPerRowIdx + cyclesMsgAck) + cyclesMsgAck + cyclesPerEachPixel 
                         + cycleStatesDelayForMemCopyStream + (cols - 1) * (2 + cyclesSegAdvRowBegWrap));
            }
            res += cyclesForFrParkIO;
            return res;
        }

        public override bool ChipTagWriteBytes(int fromPos, byte[] bytes)
        {
            if (fromPos + bytes.Length > bcConst.Var_CHIP_TAG_LENGTH)
                throw new ArgumentException("Invalid position within the chip tag");
            // Example: fromPos 5 with 6 bytes ends at 11, rounds up to 16, so toPos is 15.
            int toPos = (int)(Math.Ceiling((fromPos + bytes.Length) / 8.0) * 8.0) - 1;  // One less than the next multiple of 8                     
            int rm;
            // With the same numbers fromPos becomes 0 and rm becomes 5, so n is 16 bytes, two full
            // pages.
            fromPos = Math.DivRem(fromPos, 8, out rm) * 8; // Move back to the beginning of the EEPROM page
            int n = toPos - fromPos + 1;
            if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_RESET))
                return false;
            byte[] buffer;
            // Reads the whole aligned span first, so bytes around the patched range are written
            // back unchanged.
            if (!this.BcSendAndCheckCommandAndGetMessage(new byte[] { bcConst.Cmd_CHIP_TAG_READ, (byte)fromPos, (byte)toPos }, out buffer, toPos - fromPos + 1))
                return false;
            if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_RESET))
                return false;
            // Write commands start from the aligned page start, so the buffer is sent from index
            // 0.
            if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_SETPAGE, (byte)fromPos))
                return false;
            for (int i = 0; i < bytes.Length; i++)
                buffer[rm + i] = bytes[i];
            int j = 0;
            // Each write command carries the next three buffer bytes, and missing ones are sent as
            // 0. For 16 bytes this makes six commands, the last carrying one byte and two zeros.
            while (j < n)
            {
                byte address = buffer[j++];
                byte value1 = j < n ? buffer[j++] : (byte)0;
                byte value2 = j < n ? buffer[j++] : (byte)0;
                if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_WRITE, address, value1, value2))
                    return false;
            }
            if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_RESET))
                return false;
            byte[] buffer2;
            // Reads the span again after a reset and compares it byte by byte with what was sent;
            // any mismatch is logged and returns false.
            if (!this.BcSendAndCheckCommandAndGetMessage(new byte[] { bcConst.Cmd_CHIP_TAG_READ, (byte)fromPos, (byte)toPos }, out buffer2, toPos - fromPos + 1))
                return false;
            for (int i2 = 0; i2 < n; i2++)
            {
                if (buffer2[i2] != buffer[i2])
                {
                    Logger.Log(LoggingEventType.Error, "Error in verifying data written to the chip tag.", "ChipTagWriteBytes");
                    return false;
                }
            }
            Logger.Log(LoggingEventType.Information, "Data correctly written to the chip tag.", "ChipTagWriteBytes");
            return true;
        }


        /// <summary>
        /// Bounds-checks, resets the tag reader and reads the inclusive range
        /// fromPos..fromPos+nPos−1. For example, 4 and 3 read positions 4–6. bytes is empty if the
        /// reset fails.
        /// </summary>
        public override bool ChipTagReadBytes(int fromPos, int nPos, out byte[] bytes)
        {
            if (fromPos + nPos > bcConst.Var_CHIP_TAG_LENGTH)
                throw new ArgumentException("Invalid position within the chip tag");
            bytes = new byte[0];
            if (!this.BcSendAndCheckCommand(bcConst.Cmd_CHIP_TAG_RESET))
                return false;
            return this.BcSendAndCheckCommandAndGetMessage(new byte[] { bcConst.Cmd_CHIP_TAG_READ, (byte)fromPos, (byte)(fromPos + nPos - 1) }, out bytes, nPos);
        }
    }
}
