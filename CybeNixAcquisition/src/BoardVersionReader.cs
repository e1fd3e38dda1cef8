using System;
using System.Linq;
using System.Threading;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Diagnostic;

#region Bus discovery and BioCAM version messages

internal static class BoardVersionReader
{
    /// <summary>
    /// Flushes OS-side serial port buffers by writing the BioCAM reset message.
    /// </summary>
    /// <param name="cybeNixBoard">The acquisiton device.</param>
    /// <param name="bcSerialPort">The serial port settings.</param>
    public static void ResetSerial(IAcqBoard cybeNixBoard,
        BcSerialPort bcSerialPort)
    {
        cybeNixBoard.SerialWrite(BcConst.Imm_RESET_SERIAL);
        cybeNixBoard.SerialWaitForMsgReady(BcConst.Imm_RESET_SERIAL.Length);
        // This short pause lets the board finish handling the reset before the flush, so its late
        // output is discarded rather than read as a reply.
        Thread.Sleep(40);
        cybeNixBoard.SerialFlush();
    }

    /// <summary>
    /// Gets the BioCAM version running on the board.
    /// </summary>
    /// <param name="version">The BioCAM version.</param>
    /// <returns>True if the version was successfully detected.</returns>
    public static bool TryReadBoardVersion(IAcqBoard cybeNixBoard,
        BcSerialPort bcSerialPort, out BioCamVersion version)
    {
        // Callers get Empty on every failure path, including when the lock is busy.
        version = BioCamVersion.Empty;
        Version hw = null;
        Version fw = null;
        bool lockHeld = false;
        try
        {
            // Lock to prevent any other communication.
            lockHeld = cybeNixBoard.TakeLock();
            if (!lockHeld)
                return false;
            // Message logging stays off while the lock is held, so the version exchange itself is
            // not logged as traffic.
            cybeNixBoard.IsMsgLoggingEnabled = false;
            // Initialize serial port and flush buffers.
            if (bcSerialPort != BcSerialPort.Empty)
            {
                try { cybeNixBoard.SerialInit(bcSerialPort); }
                catch { return false; }
                // A freshly opened port may still hold stale bytes, which would corrupt the first
                // version reply if they were not flushed.
                ResetSerial(cybeNixBoard, bcSerialPort);
            }
            // Request version from board.
            if (!TryGetHardwareVersion(cybeNixBoard, out hw))
                return false;
            if (!TryGetFirmwareVersion(cybeNixBoard, out fw))
                return false;
            version = new BioCamVersion(hw, fw);
            return true;
        }
        finally
        {
            // The lock is released only if this call took it, so a failed TakeLock never releases
            // a lock that another caller holds.
            if (lockHeld)
                cybeNixBoard.ReleaseLock();
            // Logging is switched back on even when the lock was never taken or a step failed, so
            // a single failed attempt cannot leave message logging disabled.
            cybeNixBoard.IsMsgLoggingEnabled = true;
        }
    }

    /// <summary>
    /// Gets the BioCAM hardware version of the board.
    /// </summary>
    /// <param name="version">The hardware version.</param>
    /// <returns>True if the version was successfully detected.</returns>
    private static bool TryGetHardwareVersion(IAcqBoard cybeNixBoard, 
        out Version version)
    {
        if (!cybeNixBoard.IsOpen || !cybeNixBoard.IsSerialInitialized)
            throw new InvalidOperationException(
                "Acquisition board must be open and serial " +
                    "communication initialized.");
        // This stays 0.0 if the reply is rejected.
        version = new Version(0, 0);
        try
        {
            int msgLen = 4;
            cybeNixBoard.SerialWrite(BcConst.Imm_GET_HW_VERSION);
            cybeNixBoard.SerialWaitForMsgReady(
                BcConst.Imm_GET_FW_VERSION.Length + msgLen);
            byte[] msg_bc;
            cybeNixBoard.SerialRead(out msg_bc);
            if (msg_bc.Length != msgLen ||
                msg_bc[0] != BcConst.Imm_HW_FW_VERSION_HEADER[0])
                return false;
            if (msg_bc[1] != BcConst.Imm_HW_FW_VERSION_HEADER[1])
                return false;
            version = new Version(msg_bc[2], msg_bc[3]);
            Logger.Log(LoggingEventType.Information,
                "BioCAM Hardware Version: " + version.Major + "." +
                version.Minor ,
                "GetHardwareVersion");
            return true;
        }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// Gets the BioCAM firmware version running on the board.
    /// </summary>
    /// <param name="version">The firmware version.</param>
    /// <returns>True if the version was successfully detected.</returns>
    private static bool TryGetFirmwareVersion(IAcqBoard cybeNixBoard, 
        out Version version)
    {
        if (!cybeNixBoard.IsOpen || !cybeNixBoard.IsSerialInitialized)
            throw new InvalidOperationException(
                "Acquisition board must be open and serial " +
                    "communication initialized.");
        version = new Version(0, 0);
        try
        {
            int msgLen = 10;
            cybeNixBoard.SerialWrite(BcConst.Imm_GET_FW_VERSION);
            cybeNixBoard.SerialWaitForMsgReady(
                BcConst.Imm_GET_FW_VERSION.Length + msgLen);
            byte[] msg_bc;
            cybeNixBoard.SerialRead(out msg_bc);
            // A reply of any other length, or one whose first two bytes do not match the shared
            // header, counts as a failed read rather than an exception.
            if (msg_bc.Length != msgLen ||
                msg_bc[0] != BcConst.Imm_HW_FW_VERSION_HEADER[0] ||
                msg_bc[1] != BcConst.Imm_HW_FW_VERSION_HEADER[1])
                return false;
            // Each field is built from two bytes, high byte first, and stays within 0 to 65535, so
            // the Version constructor never sees a negative part.
            int major = msg_bc[2] * 256 + msg_bc[3];
            int minor = msg_bc[4] * 256 + msg_bc[5];
            int build = msg_bc[6] * 256 + msg_bc[7];
            int revision = msg_bc[8] * 256 + msg_bc[9];
            version = new Version(major, minor, build, revision);
            Logger.Log(LoggingEventType.Information,
                "BioCAM Firmware Version: " + version.Major + "." +
                    version.Minor + "." + version.Build + "." +
                    version.Revision,
                "GetFirmwareVersion");
            return true;
        }
        catch (Exception) { return false; }
    }
}
#endregion
