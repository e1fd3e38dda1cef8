using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CybeNix.Common;
using CybeNix.Diagnostic;
using Microsoft.Win32;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Leonardo frame-grabber board. Only boards whose serial number is in leonardoBoardBarCode can
    /// be opened. Captured buffers go to the host through FillBuffer, and the attached device is
    /// reached through the board's UART.
    /// </summary>
    public class AcqBoardLeonardo : AcqBoardBase
    {
        private readonly string[] leonardoBoardBarCode =
        {
            "LEONARDO_10001", "LEONARDO_10002", "LEONARDO_10005", "LEONARDO_10006"
        };

        #region Native constants

        protected const int LEONARDO_VERSION = 139;
        /// <summary>
        /// A UInt64, while the handle fields are UInt32. The constructor and CloseCore use
        /// UInt32.MaxValue as the "no handle" value.
        /// </summary>
        protected const UInt64 INVALID_ARVDRV_HANDLE = 0xFFFFFFFF;
        protected const int LNRD_MAX_ENUM = (0x7FFFFFFF);

        protected const int DMA_BLOCKED = 1;
        protected const int DMA_TO_HOST = 2;
        protected const int DMA_FROM_HOST = 4;
        protected const int DMA_CONT_MEM = 8;
        protected const int DMA_BUFF_CACHE = 16;

        /// <summary>
        /// The number of DMA host buffers and the modulus of idxHostBuffer.
        /// </summary>
        protected const int MAX_N_HOST_BUFFER = 10;

        #endregion

        #region Enum types

        protected enum ArvooRetValueEnum
        {
            SUCCESS = 0,
            ERROR = 1,
            PARM = 2,
            NOT_FOUND = 3,   // not found e.g. device, card, file
            TIMEOUT = 4,   // a time-out occured during an operation
            BUSY = 5,   // device is busy
            NOTENOUGHMEM = 6,   // not enough memory
            VERSION = 7,   // conflict due to a version mismatch
            BUFFERTOBIG = 8,   // invalid size of a buffer
            NOT_SUPPORTED = 9,   // not supported (yet)
            OVERFLOW = 10,   // overflow occured (e.g. software buffers)
            MAX_RET = 99
        }

        protected enum LnrdBaudrateEnum {
            LNRD_BR_110 = 0,
            LNRD_BR_300 = 1,
            LNRD_BR_1200 = 2,
            LNRD_BR_2400 = 3,
            LNRD_BR_4800 = 4,
            LNRD_BR_9600 = 5,
            LNRD_BR_19200 = 6,
            LNRD_BR_38400 = 7,
            LNRD_BR_57600 = 8,
            LNRD_BR_115200 = 9,
            LNRD_BR_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdBoardTypeEnum {
            BOARDT_NOT_USED = 0,
            BOARDT_PCI64_CL_FULL = 1,
            BOARDT_PCI64_CL_2XBASE = 2,
            BOARDT_PMC64_CL_BASE = 3,
            BOARDT_CPCI64_CL_FULL = 4,
            BOARDT_CPCI64_CL_2xBASE = 5,
            BOARDT_PCI64_CL_V2_FULL = 6,
            BOARDT_PCI64_CL_V2_2xBASE = 7,
            BOARDT_PCI64_LS = 8,
            BOARDT_PCI64_LS_40 = 9,
            BOARDT_CPCI64_VGA = 10,
            BOARDT_CPCI64_LS = 11,
            BOARDT_CPCI64_LS_40 = 12,
            BOARDT_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdCaptureModeEnum {
            CAPTUREMODE_ONE_SHOT = 0, //single capture in resident buffers
            CAPTUREMODE_CONTINUOUS = 1, //continuous capture in resident buffers
            CAPTUREMODE_ONE_SHOT_LINESCAN = 2,
            CAPTUREMODE_CONTINUOUS_LINESCAN = 3,
            CAPTUREMODE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdCaptureTriggerEnum {
            TRIGGER_NOT_USED = 0,

            //old trigger flags still used by PCI64_CL_V2 resp PCI64_LS
            TRIGGER_GPIN_0_RISING = 2,
            TRIGGER_GPIN_0_FALLING = 3,
            TRIGGER_GPIN_0_HI = 16,
            TRIGGER_GPIN_0_LO = 17,

            TRIG_GPIN_0_RISING = 256,
            TRIG_GPIN_0_FALLING = 257,
            TRIG_GPIN_0_HI = 258,
            TRIG_GPIN_0_LO = 259,

            TRIG_GPIN_1_RISING = 260,
            TRIG_GPIN_1_FALLING = 261,
            TRIG_GPIN_1_HI = 262,
            TRIG_GPIN_1_LO = 263,
            TRIGGER_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdCharLengthEnum {
            LNRD_NBITS_5 = 0,
            LNRD_NBITS_6 = 1,
            LNRD_NBITS_7 = 2,
            LNRD_NBITS_8 = 3,
            LNRD_NBITS_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdDMASourcesEnum {
            DMASOURCE_INPUT = 0,
            DMASOURCE_MIPS = 1,
            DMASOURCE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdDMATypesEnum {
            DMATYPE_FRAMES = 0,
            DMATYPE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdFPGATypeEnum {
            FPGA_TYPE_NOT_USED = 0,
            FPGA_TYPE_XCV100E_FP256 = 1,
            FPGA_TYPE_XCV200E_FP256 = 2,
            FPGA_TYPE_XCV300E_FP256 = 3,
            FPGA_TYPE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdFuncTypeEnum {
            LNRDF_NOT_USED = 0, //no function - for testing
            LNRDF_SET_CARDINFO = 1, //set    card info
            LNRDF_SET_RECT = 2, //set    capture area
            LNRDF_SET_VIDEOFORMAT = 3, //set    video format
            LNRDF_INIT_CAPTURE = 4, //init   capture
            LNRDF_STARTSTOP_CAPTURE = 5, //start/stop capture
            LNRDF_SET_CAPTUREINFO = 6, //set    capture info
            LNRDF_SET_UARTMODE = 7, //set    uart mode
            LNRDF_SET_UARTSETTINGS = 8, //set    uart settings
            LNRDF_READ_UART = 9, //read   from UART
            LNRDF_WRITE_UART = 10, //write  to   UART
            LNRDF_SET_EXPOSURE = 11, //set    exposure
            LNRDF_SAVE_BMP = 12, //save   capture info
            LNRDF_SET_IO = 13, //set    GPIO
            LNRDF_TRIGGER_EXPO = 14, //software trigger
            LNRDF_SET_MASK_LO = 15, //set    mask    lo
            LNRDF_SET_MASK_HI = 16, //set    mask    hi

            LNRDF_INIT_DMA = 17, //init   Host DMA
            LNRDF_START_DMA = 18, //start  Host DMA
            LNRDF_BOOT_MIPS = 19, //boot   MIPS

            LNRDF_SETSYSLOG = 20, //setting vars for syslog

            LNRDF_SETLOG = 21, //setting vars for log buf
            LNRDF_SET_RGBGAIN = 22, //set    rgb gain
            LNRDF_SAVE_SETTINGS = 23,
            LNRDF_ADD_PP = 24, //add    rect   pp
            LNRDF_EMPTY_PP = 25, //empty  pp
            LNRDF_SET_NPPSTEPS = 26, //set    # steps pp
            LNRDF_SAVE_RAW = 27, //save   uint8 to ram
            LNRDF_PROGRAM_FIRMWARE = 28, //program bootloader and firmware

            LNRDF_INIT_MIPSDMA = 29, //init   MIPS DMA
            LNRDF_SET_USERMESSAGE_CB = 30, //Attach callback to receive messages from the MIPS
            LNRDF_SEND_USERMESSAGE = 31, //Send a message to the MIPS

            LNRDF_START_DMA2HW = 32, //start  hardware DMA

            LNRDF_ADJUST_MEMSETTINGS = 33, //Adjust memory settings 

            LNRDF_SAVE_BMP2 = 34, //save   capture info

            //new (9/2/2011)
            LNRDF_INIT_DMA2HW = 35, //init   hardware DMA
            LNRDF_SET_IRQ_CB = 36, //SET USER IRQ/POOLLING CALLBACK
            LNRDF_SET_IER = 37, //SET INTERRUPT ENABLE REGISTER - IER (for user irq stuff)
            LNRDF_SET_TNO_FEL_POINTS = 38, //SET TNO FEL POINTS
            LNRDF_SET_LUT = 39, //SET LUT TABLE

            //new (30/4/2012)
            LNRDF_SET_THREAD_PRIO = 40, //SET INTERRUPT/POLLING THREAD PRIORITY

            LNRDF_SET_USE_DVAL = 41, //SET USE DVAL

            LNRDF_SET_FWDIR = 42, //Set firmware directory

            LNRDF_GET_CARDINFO = 1001, //get    card info
            LNRDF_GET_RECT = 1002, //get    capture area
            LNRDF_GET_VIDEOFORMAT = 1003, //get    video format
            LNRDF_GET_INIT_CAPTURE = 1004, //get    init capture
            LNRDF_GET_STARTSTOP_CAPTURE = 1005, //get    start capture
            LNRDF_GET_CAPTUREINFO = 1006, //get    capture info   (func = 1006)
            LNRDF_GET_UARTMODE = 1007, //get    uart mode      (func = 1007)
            LNRDF_GET_UARTSETTINGS = 1008, //get    uart settings  (func = 1008)
            LNRDF_GET_READ_UART = 1009, //get read   from UART  (func = 1009)
            LNRDF_GET_WRITE_UART = 1010, //get write  to   UART  (func = 1010)
            LNRDF_GET_EXPOSURE = 1011, //get exposure
            LNRDF_GET_SAVE_BMP = 1012, //get save bmp
            LNRDF_GET_IO = 1013, //get GPIO
            LNRDF_GET_TRIGGER_EXPO = 1014, //get software trigger
            LNRDF_GET_MASK_LO = 1015, //get mask lo
            LNRDF_GET_MASK_HI = 1016, //get mask hi

            LNRDF_GET_INIT_DMA = 1017, //get    init   host DMA       (func = 1017)
            LNRDF_GET_START_DMA = 1018, //get    start  host DMA       (func = 1018)
            LNRDF_GET_BOOT_MIPS = 1019, //get    boot   MIPS           (func = 1019)

            LNRDF_GETSYSLOG = 1020, //get    sysLog
            LNRDF_GETLOG = 1021, //get    log

            LNRDF_GET_RGBGAIN = 1022, //get    RGB gain
            LNRDF_LOAD_SETTINGS = 1023, //get    load settings (Leonardo.ini)
            LNRDF_GET_PP = 1024, //get    pp
            LNRDF_GET_EMPTY_PP = 1025, //get    empty pp
            LNRDF_GET_NPPSTEPS = 1026, //get    # steps pp
            LNRDF_GET_SAVE_RAW = 1027, //get    save raw
            LNRDF_GET_MIPS_BUFFERINFO = 1028, //get    mips buffer info
            LNRDF_GET_MEMSIZES = 1029, //get    memory sizes
            LNRDF_GET_IER = 1030, //GET INTERRUPT ENABLE REGISTER - IER (for user irq stuff)
            //for FPGA custom versions. See board memory...
            LNRDF_GET_TNO_FEL_VALUES = 1031, //GET TNO FEL VALUES

            LNRDF_GET_HISTO = 1032, //GET HISTOGRAM DATA
            LNRDF_CHANGE_EXPOSURE_TIMES = 1033, //SPECIFIC FOR FLIR CORE

            LNRDF_GET_TIMESTAMP_FREQ = 1034, //GET TIMESTAMP CLOCK [IN HZ ~ 20MHZ internal; 40 MHz external]

            LNRDF_GET_USE_DVAL = 1035, //GET USE_DVAL

            LNRDF_GET_FWDIR = 1036, //Get firmware directory

            LNRDIF_GET_USR_KEY = 2021, //get the serial number
            LNRDIF_SET_USR_KEY = 2022, //set the serial number
            LNRDF_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdMIPSTypeEnum {
            MIPS_TYPE_NOT_USED = 0,
            MIPS_TYPE_PMC_RM7000A300T = 1,
            MIPS_TYPE_PMC_RM7000A350T = 2,
            MIPS_TYPE_PMC_RM7000A400T = 3,
            MIPS_TYPE_PMC_RM7000A350TI = 4,
            MIPS_TYPE_PMC_RM7000B450T = 6,
            MIPS_TYPE_PMC_RM7000B500T = 7,
            MIPS_TYPE_PMC_RM7000C550T = 9,
            MIPS_TYPE_PMC_RM7000C600T = 10,
            MIPS_TYPE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdParityEnum {
            LNRD_PARITY_NONE = 0,
            LNRD_PARITY_EVEN = 1,
            LNRD_PARITY_ODD = 2,
            LNRD_PARITY_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdPCBRevEnum {
            PCBREV_NOT_USED = 0,
            PCBREV_A = 1,
            PCBREV_B = 2,
            PCBREV_C = 3,
            PCBREV_D = 4,
            PCBREV_E = 5,
            PCBREV_F = 6,
            PCBREV_G = 7,
            PCBREV_H = 8,
            PCBREV_I = 9,
            PCBREV_J = 10,
            PCBREV_K = 11,
            PCBREV_L = 12,
            PCBREV_M = 13,
            PCBREV_N = 14,
            PCBREV_O = 15,
            PCBREV_P = 16,
            PCBREV_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdStopbitsEnum {
            LNRD_STOPBITS_1 = 0,
            LNRD_STOPBITS_2 = 1,
            LNRD_STOPBITS_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdUartModesEnum {
            UARTMODE_EXT = 0, //external
            UARTMODE_ONBOARD = 1, //onboard
            UARTMODE_ONBOARD_EXT = 2, //onboard + external
            UARTMODE_TEST = 3, //testmode
            UARTMODE_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum LnrdVideoFormatEnum {
            VIDEOFORMAT_NOT_USED = 0,
            VIDEOFORMAT_8_x_1 = 1, // mono 8
            VIDEOFORMAT_8_x_2 = 2, // mono  8
            VIDEOFORMAT_8_x_3 = 3, // mono  8
            VIDEOFORMAT_8_x_4 = 4, // mono  8
            VIDEOFORMAT_8_x_8 = 5, // bayer 8 8

            VIDEOFORMAT_10_x_1 = 6, // mono 10
            VIDEOFORMAT_10_x_2 = 7, // mono 10
            VIDEOFORMAT_10_x_3 = 8, // mono 10
            VIDEOFORMAT_10_x_4 = 9, // mono 10
            VIDEOFORMAT_12_x_1 = 10, // mono 12
            VIDEOFORMAT_12_x_2 = 11, // mono 12
            VIDEOFORMAT_12_x_3 = 12, // mono 12
            VIDEOFORMAT_12_x_4 = 13, // mono 12
            VIDEOFORMAT_14_x_1 = 14, // mono 14
            VIDEOFORMAT_16_x_1 = 15, // mono 16

            VIDEOFORMAT_24_RGB = 16,
            VIDEOFORMAT_30_RGB = 17,
            VIDEOFORMAT_36_RGB = 18,

            VIDEOFORMAT_BAYER_8_8_GB_RG = 19,
            VIDEOFORMAT_BAYER_8_8_GR_BG = 20,

            VIDEOFORMAT_BAYER_10_8_GB_RG = 21,
            VIDEOFORMAT_BAYER_10_8_GR_BG = 22,

            VIDEOFORMAT_BAYER_10_10_GB_RG = 23,
            VIDEOFORMAT_BAYER_10_10_GR_BG = 24,

            VIDEOFORMAT_BAYER_8_8_BG_GR = 25,
            VIDEOFORMAT_BAYER_8_8_RG_GB = 26,

            VIDEOFORMAT_BAYER_10_8_BG_GR = 27,
            VIDEOFORMAT_BAYER_10_8_RG_GB = 28,

            VIDEOFORMAT_BAYER_10_10_BG_GR = 29,
            VIDEOFORMAT_BAYER_10_10_RG_GB = 30,

            VIDEOFORMAT_10_x_3_PACKED = 31,
            VIDEOFORMAT_10_x_4_PACKED = 32,

            VIDEOFORMAT_30_RGB_PACKED = 33, //packed 10 (RGB_RGB_packed format)

            VIDEOFORMAT_8_x_2_TNO_FEL = 34,
            VIDEOFORMAT_10_x_2_TNO_FEL = 35,

            VIDEOFORMAT_OVERLAY_TNO_FEL = 36,
            VIDEOFORMAT_UNKNOWN = LNRD_MAX_ENUM
        }

        protected enum WinThreadPrio {
            THREAD_MODE_BACKGROUND_BEGIN = 0x00010000,
            THREAD_MODE_BACKGROUND_END = 0x00020000,
            THREAD_PRIORITY_ABOVE_NORMAL = 1,
            THREAD_PRIORITY_BELOW_NORMAL = -1,
            THREAD_PRIORITY_HIGHEST = 2,
            THREAD_PRIORITY_IDLE = -15,
            THREAD_PRIORITY_LOWEST = -2,
            THREAD_PRIORITY_NORMAL = 0,
            THREAD_PRIORITY_TIME_CRITICAL = 15
        }

        #endregion

        #region Structs

        protected struct LnrdBufferReadyStruct {
            public int size;
            public UInt32 LnrdBufferNum; // the number of the lnrd buffer received
            public UInt32 nReady; // the number of lnrd buffers ready to be used by host dma (i.e. pulled out of output fifo)
            public Int32 Overflow; // no of buffers that couldn't be filled since there's no lnrd buffer available
            public Byte EOT; // if != 0 nothing more is available
            public UInt32 nLines; // number of frames in capture area
            public UInt32 nPixels; // number of pixels in a line in capture area
            public UInt32 Timestamp; // timestamp if not set to zero
            public UInt32 type; // frame type
        }

        protected struct LnrdCaptureInfoStruct {
            public int size;
            public UInt32 buffernr; // The buffer number, see also LNRDF_SET_CAPTUREINFO
            public IntPtr buffer; // Pointer to the captured buffer
            public UInt32 numbytes; // Number of bytes in the captured buffer
            public UInt32 x; // Horizontal pixel position
            public UInt32 y; // Vertical pixel position
            public UInt32 w; // Width in pixels of the captured buffer
            public UInt32 h; // Height in pixels of the captured buffer
            public UInt32 pitch; // Pitch in pixels of the buffer
            public LnrdVideoFormatEnum vf; // Video Format (see LnrdVideoFormatEnum)
            public UInt32 reserved1; // contains the sent+skipped+lost frame info 
            //upper 8 bit contains nlost, next 8 bit contains skipped, next 16 bit contains sent (= received frames)
            public UInt32 reserved2; // Contains the frame type + timestamp occupies the upper 8 bit
        }

        protected struct LnrdCaptureSettingsStruct {
            public int size;
            public LnrdCaptureTriggerEnum trig; // Trigger type
            public Byte skip_frames; // (factor-1) number of frames skipped
            public UInt32 num_lnrd_buffers; // Number of lnrd buffers to use
            public LnrdCaptureModeEnum capt_mode; // Capture mode
            public IntPtr cbfunc; // Callback function to notify a new picture is available, 0 if not used
            public IntPtr cbparm; // Parameter for the callback. Leave to 0 (Don't use).
            public UInt32 opt; // not used
            public UInt32 reserved1;
            public UInt32 reserved2;
            public IntPtr progressfunc; // Callback to notify progress in firmware loading
            public IntPtr progressparm;
        }

        protected struct LnrdCardInfoStruct {
            public int size;
            public LnrdBoardTypeEnum btype; // Board type - see LnrdBoardTypeEnum
            public LnrdPCBRevEnum pcbrev; // See LnrdPCBRevEnum
            public UInt32 machrev; // Obsolete
            public LnrdFPGATypeEnum fpgatype; // See LnrdFPGATypeEnum
            public UInt32 fpgarev; // Obsolete
            public UInt32 fpgafunc; // Function nr of the firmware on the FPGA
            public UInt32 GTrev; // Release version of the Leonardo/SAPPHO driver
            public LnrdMIPSTypeEnum Mipstype; // Rev MIPS chip
            public UInt32 reserved;
        }

        protected struct LnrdDMAStruct {
            public int size;
            public LnrdDMASourcesEnum SrcBufferType; // Source buffer type (see LnrdDMASourcesEnum)
            public UInt32 SrcBufferNum; // Source buffer number
            public UInt32 DstBufferNum; // Destination buffer number
            public UInt32 Flags; // flags (LNDR_DMA_..)
        }

        protected struct LnrdInitDMAStruct {
            public int size;
            public UInt32 nBuffers; // The number of buffers to use for dma
            public LnrdDMATypesEnum DMAType;
            public UInt32 Flags; // 0 or LNRD_DMA_BLOCKED for non blocking usage.
            // For this, two buffers are needed, so set nBuffers = 2
        }

        protected struct LnrdMemSettingsStruct {
            public int size;
            public UInt32 MaxBufferWidth;
            public UInt32 nLeonardoBuffers;
            public UInt32 nHostBuffers;
            public UInt32 PercCam2buffers;
            public UInt32 PercMIPSbuffers;
            public UInt32 Reserved1;
            public UInt32 Reserved2;
        }

        protected struct LnrdMemSizesStruct {
            public int size;
            public UInt32 Cam1Buffersize; // Size of camera buffers
            public UInt32 Cam2Buffersize; // Size of camera 2 buffers (not used)
            public UInt32 MipsBuffersize; // Size of Mips buffer
            public UInt32 TotalSize; // Total size
            public UInt32 Reserved1;
            public UInt32 Reserved2;
        }

        protected struct LnrdRectStruct {
            public int size;
            public UInt16 X; // X offset
            public UInt16 Y; // Y offset
            public UInt16 Width; // Capture area width
            public UInt16 Height; // Capture area height
        }

        protected struct LnrdThreadPrioStruct {
            public int prio_ll_interr;
            public int prio_capt_a;
            public int prio_capt_b;
            public int prio_mips;
            public int prio_gp;
        }

        protected struct LnrdUartModeStruct {
            public int size;
            public LnrdUartModesEnum mode; // UART mode
        }

        protected struct LnrdUartReadWriteStruct {
            public int size;
            public UInt32 buffersize;
            public IntPtr buffer;
            public UInt32 nbytes;
        }

        protected struct LnrdUartSettingsStruct {
            public int size;
            public LnrdBaudrateEnum baudrate; // Baudrate
            public LnrdParityEnum parity; // Parity
            public LnrdStopbitsEnum stopbits; // Stopbits
            public LnrdCharLengthEnum charlength; // Character length
        }

        protected struct LnrdUsrKeyStruct {
            public int size;
            public int addr;
            public IntPtr pdata;
            public int size_bytes;
        }

        #endregion

        #region Native functions

        protected delegate Int16 AcqCallbackDelegate(ref LnrdBufferReadyStruct br, IntPtr par);

        protected delegate Int16 AcqUpdateProgressCallbackDelegate(int val, IntPtr par);

        private class LnrdNativeMethods
        {
            [DllImport("LnrdLib.dll", EntryPoint = "LnrdInitLibrary")]
            internal static extern UInt32 LnrdInitLibrary2();

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdReleaseLibrary")]
            internal static extern UInt32 LnrdReleaseLibrary2();

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdGetVersion")]
            internal static extern UInt32 LnrdGetVersion2(ref UInt32 p0);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdGetArvdrvVersion(ref UInt32 p0);

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdNumCards")]
            internal static extern UInt32 LnrdNumCards2(ref UInt32 p0);

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdOpen")]
            internal static extern UInt32 LnrdOpen2(UInt32 p0, out UInt32 p1);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdOpenNOIRQ(UInt32 p0, ref UInt32 p1);

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdInit")]
            internal static extern UInt32 LnrdInit2(UInt32 p0);

            [DllImport("LnrdLib.dll", EntryPoint = "LnrdClose")]
            internal static extern UInt32 LnrdClose2(UInt32 p0);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdMemSettingsStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdCardInfoStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdMemSizesStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdRectStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdCaptureSettingsStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdInitDMAStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref UInt32 p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdDMAStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdCaptureInfoStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdThreadPrioStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFunc(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdUsrKeyStruct p2);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFuncS(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdUartModeStruct p2,
                Byte p3);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFuncS(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdUartSettingsStruct p2,
                Int32 p3);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdFuncS(UInt32 p0,
                LnrdFuncTypeEnum p1,
                ref LnrdUartReadWriteStruct p2,
                Int32 p3);

            [DllImport("LnrdLib.dll")]
            internal static extern UInt32 LnrdEnumToString(UInt32 p0, UInt32 p1, string p2, UInt32 p3);
        }

        #endregion

        protected UInt32 leonardoHandle;
        protected bool isOpen;

        protected UInt32 leonardoCam1Buffersize;
        protected UInt32 nLeonardoBuffers;
        protected UInt32 idxHostBuffer;

        protected bool acqStopping;
        protected bool acqFirstCycle;

        protected AcqCallbackDelegate acqCallbackDelegate;
        protected AcqUpdateProgressCallbackDelegate acqUpdateDelegate;

        protected static readonly object syncRootStatic = new object();
        /// <summary>
        /// Shared by all instances, because the native library is loaded once per process.
        /// </summary>
        protected static bool isLibInitialized;
        /// <summary>
        /// Number of boards opened in this process; the library is released when the last one closes.
        /// </summary>
        protected static int nOpenBoards;

        public AcqBoardLeonardo(int id)
            : base(id)
        {
            // Initialise handle
            leonardoHandle = UInt32.MaxValue;
        }

        #region AcqBoardBase implementation

        public override AcqBoardModel AcqBoardModel
        {
            get { return AcqBoardModel.Leonardo; }
        }

        public override bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// Reports whether a board exists at this index with a new enough driver. Library errors
        /// give false instead of an exception. The loop body returns, so it runs at most once and
        /// works as an if.
        /// </summary>
        public override bool IsAvailable(int index)
        {
            try
            {
                LnrdInitLibrary();

                uint version;
                while ((version = LnrdGetVersion()) < LEONARDO_VERSION)
                    return false;

                uint nCards;
                nCards = LnrdNumCards();

                return index < nCards;
            }
            catch (AcqBoardException)
            {
                return false;
            }
        }

        /// <summary>
        /// Open order: library, version, board count, handle, serial number check, memory settings,
        /// init, then info reads. If the serial number is not in leonardoBoardBarCode, the
        /// exception is thrown with the handle still open and isOpen still false.
        /// </summary>
        protected override void OpenCore(int index)
        {
            LnrdInitLibrary();

            uint version;
            while ((version = LnrdGetVersion()) < LEONARDO_VERSION)
            {
                string errMsg =
                    GetErrorMessage(string.Concat("Leonardo version should be ", LEONARDO_VERSION, " or higher."));
                Log(LoggingEventType.Error, errMsg);
                throw new AcqBoardException(errMsg);
            }

            uint nCards;
            nCards = LnrdNumCards();

            if (index >= nCards)
            {
                string errMsg =
                    GetErrorMessage(string.Concat("There are ", nCards,
                        " Leonardo boards installed on the system. Leonardo board at index ", index,
                        " cannot be found."));
                Log(LoggingEventType.Error, errMsg);
                throw new AcqBoardException(errMsg);
            }

            LnrdOpen(index);
            lock (syncRootStatic)
                nOpenBoards++;
            Int32 sn = LnrdReadSN();
            // The serial number read from the board's user key is turned into a barcode such as
            // "LEONARDO_10001" and checked against the supported list.
            serialNumber = String.Concat("LEONARDO_", sn);

            if (!IsSupported(serialNumber))
                throw new AcqBoardException("The board is not supported");

            LnrdMemSettings();

            // If init fails, the board is closed and the library released (when no other board is open) before the exception is
            // passed on, so a later open starts from a clean state.
            try
            {
                LnrdInit();
            }
            catch(Exception)
            {
                CloseCore();
                throw;
            }
            isOpen = true;

            // Both reads only log a warning on failure, so opening does not fail because of them.
            LnrdCardInfo();
            LnrdMemSizes();
        }

        /// <summary>
        /// Sets up capture from the protocol: the capture rectangle, 12-bit two-tap mono format,
        /// continuous capture, DVAL use, and host DMA, in that order. The buffer count must be
        /// worked out before LnrdCaptureSettingsFull, which passes it to the driver.
        /// </summary>
        protected override void InitAcqCore(BcDataProtocol bcDataProtocol)
        {
            //
            // Adjust the sizes of the board buffers in order to have the smallest buffer to be half of an acquisition cycle.
            // This gives an adequate time of overlapping between the pulling out of a buffer from the FIFO on the board and
            // the time the callback is called and the buffer is moved from the DMA host memory allocated by Leonardo library 
            // to the application memory
            //
            int frameByteSize = bcDataProtocol.NFramesPerBuffer*bcDataProtocol.NChsPerFrame*2;

            // Limit for buffer size 
            uint nBuffers = (uint) (leonardoCam1Buffersize/frameByteSize);

            nLeonardoBuffers = nBuffers;
            // The count is limited to 400/5 = 80, so 81 becomes 80. A count of 0 also becomes 80;
            // this covers the case where LnrdMemSizes failed and left leonardoCam1Buffersize at 0.
            if (nLeonardoBuffers == 0 || nLeonardoBuffers > (400/5))
                nLeonardoBuffers = (400/5);

            LnrdRect(bcDataProtocol);
            LnrdVideoFormat();
            LnrdCaptureSettingsFull(bcDataProtocol.LineScan);
            LnrdSetUseDval(bcDataProtocol.UseDval);
            LnrdInitDMA();
        }

        protected override void StartCore()
        {
            // Each run starts writing at host buffer 0.
            idxHostBuffer = 0;
            LnrdStart();
        }

        protected override void StopCore()
        {
            LnrdStop();
        }

        protected override void CloseCore()
        {
            // The handle is reset, and the library released once no other board is open, even when
            // the serial port was set up. Any later serial call needs SerialInitCore again.
            LnrdClose();

            leonardoHandle = UInt32.MaxValue;

            isOpen = false;

            isSerialInitialized = false;

            bool isLastBoard;
            lock (syncRootStatic)
            {
                if (nOpenBoards > 0)
                    nOpenBoards--;
                isLastBoard = nOpenBoards == 0;
            }
            if (isLastBoard)
                LnrdReleaseLibrary();
        }

        protected override void SerialInitCore(BcSerialPort bcSerialPort)
        {
            LnrdUartMode();
            LnrdUartSettings(bcSerialPort);
        }

        protected override void SerialWriteCore(params Byte[] data)
        {
            LnrdUartWrite(data);
        }

        protected override void SerialReadCore(out Byte[] data, Int32 maxLength)
        {
            LnrdUartRead(out data, maxLength);
        }

        protected override void SerialReadCore(out Byte[] data)
        {
            LnrdUartRead(out data, MAX_UART_BUFFER);
        }

        protected override void SerialFlushCore()
        {
            Byte[] data;
            LnrdUartRead(out data, MAX_UART_BUFFER);
        }

        /// <summary>
        /// Adds a fixed 50 ms pause after the base wait, before the caller reads the UART.
        /// </summary>
        public override void SerialWaitForMsgReady(Int32 nBytes)
        {
            base.SerialWaitForMsgReady(nBytes);
            System.Threading.Thread.Sleep(50);
        }

        protected override string GetErrorCode(int status)
        {
            // Driver statuses are shown by their ArvooRetValueEnum names; a value with no name is
            // shown as its number.
            return ((ArvooRetValueEnum) status).ToString();
        }

        #endregion

        /// <summary>
        /// Same check as IsAvailable without an instance. Any library error counts as 0 boards.
        /// </summary>
        public static int NAvailable()
        {
            try
            {
                LnrdInitLibrary();

                uint version;
                while ((version = LnrdGetVersion()) < LEONARDO_VERSION)
                    return 0;

                return (int) LnrdNumCards();
            }
            catch (AcqBoardException)
            {
                return 0;
            }
        }

        #region Native Wrappers

        /// <summary>
        /// Once the flag is set, later calls return at once. The flag is read without the lock, so
        /// two threads could both call the native init. It is cleared only by LnrdReleaseLibrary.
        /// </summary>
        protected static void LnrdInitLibrary()
        {
            if (isLibInitialized)
                return;

            ArvooRetValueEnum status;
            lock (syncRootStatic)
                status = (ArvooRetValueEnum)LnrdNativeMethods.LnrdInitLibrary2();
            LogInformationOrThrowOnErrorStatic((int)status, "Initialization of the Leonardo library", "LnrdInitLibrary");

            isLibInitialized = true;
        }

        protected static UInt32 LnrdGetVersion()
        {
            UInt32 version = 0;
            ArvooRetValueEnum status;
            lock (syncRootStatic)
                status = (ArvooRetValueEnum)LnrdNativeMethods.LnrdGetVersion2(ref version);
            LogInformationOrThrowOnErrorStatic((int)status, "Retrieving the Leonardo version", "LnrdGetVersion");

            return version;
        }

        protected static UInt32 LnrdNumCards()
        {
            UInt32 nCards = 0;
            ArvooRetValueEnum status;
            lock (syncRootStatic)
                status = (ArvooRetValueEnum)LnrdNativeMethods.LnrdNumCards2(ref nCards);
            LogInformationOrThrowOnErrorStatic((int)status, "Retrieving the number of available Leoardo boards",
                "LnrdNumCards");

            return nCards;
        }

        protected static void LnrdReleaseLibrary()
        {
            ArvooRetValueEnum status;
            lock (syncRootStatic)
                status = (ArvooRetValueEnum)LnrdNativeMethods.LnrdReleaseLibrary2();
            LogInformationOrThrowOnErrorStatic((int)status, "Releasing the Leonardo library", "LnrdReleaseLibrary");

            // Cleared here so that the next open or availability check calls the native init
            // again.
            isLibInitialized = false;
        }

        private bool IsSupported(string barcode)
        {
            return this.leonardoBoardBarCode.Contains(barcode);
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Called by the driver for each board buffer that leaves the output FIFO. It returns 0 on
        /// every path, including failures; errors are reported through events, never thrown.
        /// </summary>
        protected Int16 AcqCallback(ref LnrdBufferReadyStruct br, IntPtr par)
        {
            // After a loss the capture is set up again and restarted instead of DMA-ing this
            // buffer. The host is told through OnDataAcquisitionLoss, and the current buffer is
            // dropped. The restart sets acqFirstCycle again, so the first DMA failure after it is
            // ignored too.
            // Overflow counts the board buffers that could not be filled because none was free, so
            // frames were dropped only when it is above zero.
            if (br.Overflow > 0)
            {
                OnDataAcquisitionLoss(EventArgs.Empty);

                // This re-arms capture with the callback only and no progress callback, so no
                // firmware progress events are raised during recovery. It reuses the buffer count
                // from the last InitAcqCore.
                LnrdCaptureSettings(bcDataProtocol.LineScan);

                LnrdStart();
                return 0;
            }

            //
            // Copy buffer to DMA host buffer allocated by Leonardo driver
            //
            LnrdDMAStruct dma = new LnrdDMAStruct();
            // The destination slot rotates through the MAX_N_HOST_BUFFER host buffers set up in
            // LnrdInitDMA. The same index is used below to read back the capture info, so both
            // calls must see the same value.
            dma.DstBufferNum = idxHostBuffer;
            dma.SrcBufferNum = br.LnrdBufferNum;
            // A blocking copy: the copied bytes can be read right after the call returns, which
            // the capture-info read and Marshal.Copy below rely on.
            dma.Flags = (uint) (DMA_BLOCKED | DMA_TO_HOST);
            dma.SrcBufferType = LnrdDMASourcesEnum.DMASOURCE_INPUT;
            dma.size = Marshal.SizeOf(dma);

            // The check comes after the struct is built but before any native call. Once LnrdStop
            // has set acqStopping, late callbacks leave without touching the board, so no DMA is
            // started on a stopping capture.
            if (acqStopping)
                return 0;

            ArvooRetValueEnum status =
                (ArvooRetValueEnum)
                    LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_START_DMA, ref dma);
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                // A DMA failure on the first cycle after LnrdStart is ignored once: the flag is
                // cleared and nothing is reported. Only later failures are logged and raise
                // OnDataAcquisitionError.
                if (acqFirstCycle)
                    acqFirstCycle = false;
                else
                {
                    Log(LoggingEventType.Error,
                        string.Concat("Error in copying data from the board to the DMA host memory - ", status),
                        "LnrdStartDma");
                    OnDataAcquisitionError(EventArgs.Empty);
                }
                return 0;
            }

            //
            // Get buffer info
            //
            var ci = new LnrdCaptureInfoStruct();
            ci.buffernr = idxHostBuffer;
            ci.size = Marshal.SizeOf(ci);
            // This reads the pointer and byte count of the host buffer that was just filled. The
            // buffer is owned by the driver and may be reused once the index comes round again.
            status =
                (ArvooRetValueEnum)
                    LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_GET_CAPTUREINFO, ref ci);
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                Log(LoggingEventType.Error,
                    string.Concat("Error in getting info on the host buffer - ", status), "LnrdGetCaptureInfo");
                OnDataAcquisitionError(EventArgs.Empty);
                return 0;
            }

            //
            // Adjust the host buffer index
            //
            idxHostBuffer++;
            // Wraps after MAX_N_HOST_BUFFER (10) calls, for example 0..9 then 0. The index only
            // moves after a successful DMA and info read, so a failed cycle reuses the same slot.
            if (idxHostBuffer >= MAX_N_HOST_BUFFER)
                idxHostBuffer = 0;

            //
            // Copy buffer from DMA host memory to new allocated buffer 
            // The host can then process its own buffer
            //
            Byte[] buff = new Byte[ci.numbytes];
            Marshal.Copy(ci.buffer, buff, 0, buff.Length);

            FillBuffer(buff);

            // The first-cycle grace ends only after a full successful cycle, so later DMA errors
            // are reported.
            acqFirstCycle = false;

            return 0;
        }

        /// <summary>
        /// Forwards firmware-loading progress (a percentage, per the progress field in the capture
        /// settings) to the host. At 100 the UART mode is set again.
        /// </summary>
        protected Int16 AcqUpdateProgressCallback(int val, IntPtr par)
        {
            OnUpdatingSettings(new ProgressChangedEventArgs(val, null));
            if (val == 100)
                LnrdUartMode();
            return 0;
        }

        #endregion

        #region Functions

        protected void LnrdOpen(int index)
        {
            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdOpen2((UInt32) index, out leonardoHandle);
            // The handle is written by the driver through the out parameter, inside the lock.
            LogInformationOrThrowOnError((int) status, "Opening the acquisition board", "LnrdOpen", false);
        }

        protected void LnrdClose()
        {
            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdClose2(leonardoHandle);
            LogInformationOrThrowOnError((int) status, "Closing the acquisition board", "LnrdClose", false);
        }

        protected void LnrdInit()
        {
            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdInit2(leonardoHandle);
            // This call is given false, so a failed init does not throw here. The explicit check
            // below then logs the error and throws with a message for the user.
            LogInformationOrThrowOnError((int) status, "Initializing the acquisition board", "LnrdInit", false);
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                Log(LoggingEventType.Error, GetErrorMessage((int) status, "Initialization of the acquisition board"),
                    "LnrdInit");
                throw new AcqBoardException(
                    "The acquisition board has been found but cannot be initialized.\nPlease check that no other processes are " +
                    "using it and then try to restart the application.");
            }
            Log(LoggingEventType.Information, GetSuccessMessage("Initialization of the acquisition board"), "LnrdInit");
        }

        /// <summary>
        /// Must run after LnrdOpen and before LnrdInit, as in OpenCore. It asks for 500 board
        /// buffers and 10 host buffers, with no memory given to camera 2 or MIPS buffers.
        /// </summary>
        protected void LnrdMemSettings()
        {
            var settings = new LnrdMemSettingsStruct();
            settings.MaxBufferWidth = 0x1000000;
            settings.PercCam2buffers = 0;
            settings.PercMIPSbuffers = 0;
            settings.nLeonardoBuffers = 500;
            settings.nHostBuffers = MAX_N_HOST_BUFFER;
            settings.size = Marshal.SizeOf(settings);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_ADJUST_MEMSETTINGS,
                            ref settings);
            LogInformationOrThrowOnError((int) status, "Adjusting memory settings", "LnrdMemSettings", false);
        }

        protected void LnrdCardInfo()
        {
            var ci = new LnrdCardInfoStruct();
            ci.size = Marshal.SizeOf(ci);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_GET_CARDINFO, ref ci);
            // Card info is only logged, so a failure is a warning and not an exception.
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                Log(LoggingEventType.Warning, GetErrorMessage((int) status, "Getting Leonardo card info"),
                    "LnrdCardInfo");
                return;
            }

            var sb = new StringBuilder();
            sb.AppendLine("Leonardo card info: ");
            sb.AppendLine("Type: " + ci.btype);
            sb.AppendLine("FPGA type: " + ci.fpgatype);
            sb.AppendLine("MIPS type: " + ci.Mipstype);

            Log(LoggingEventType.Information, sb.ToString(), "LnrdCardInfo");
        }

        protected void LnrdMemSizes()
        {
            var ms = new LnrdMemSizesStruct();
            ms.size = Marshal.SizeOf(ms);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_GET_MEMSIZES, ref ms);
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                Log(LoggingEventType.Warning, GetErrorMessage((int) status, "getting Leonardo memory sizes"),
                    "LnrdMemSizes");
                return;
            }

            // Kept for InitAcqCore. If this call fails, the field is not set and InitAcqCore falls
            // back to 80 board buffers.
            leonardoCam1Buffersize = ms.Cam1Buffersize;

            var sb = new StringBuilder();
            sb.AppendLine("Leonardo memory sizes: ");
            sb.AppendLine("Cam1Buffersize: " + ms.Cam1Buffersize);
            sb.AppendLine("Cam2Buffersize: " + ms.Cam2Buffersize);
            sb.AppendLine("MipsBuffersize: " + ms.MipsBuffersize);
            sb.AppendLine("TotalSize: " + ms.TotalSize);
            Log(LoggingEventType.Information, sb.ToString(), "LnrdMemSizes");
        }

        protected void LnrdRect(BcDataProtocol bcDataProtocol)
        {
            var r = new LnrdRectStruct();
            r.X = 0;
            r.Y = 0;
            // The capture rectangle is one line per frame: width is the channel count and height
            // is the frame count, with both cast to ushort. Counts above 65535 wrap.
            r.Width = (ushort) bcDataProtocol.NChsPerFrame;
            r.Height = (ushort) bcDataProtocol.NFramesPerBuffer;
            r.size = Marshal.SizeOf(r);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_RECT, ref r);
            LogInformationOrThrowOnError((int) status, "Setting acquisition rectangle", "LnrdRect", false);
        }

        protected void LnrdVideoFormat()
        {
            // Two bytes per sample matches the *2 in InitAcqCore's buffer size.
            uint pf = (uint) LnrdVideoFormatEnum.VIDEOFORMAT_12_x_2; // 12 bit mono capture

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_VIDEOFORMAT, ref pf);
            LogInformationOrThrowOnError((int) status, "Setting acquisition video format", "LnrdCaptureSettings",
                false);
        }

        protected void LnrdCaptureSettings(bool lineScan)
        {
            // The delegate is stored in a field so it stays referenced for as long as the driver
            // holds the function pointer. Without that, the garbage collector could collect it and
            // a later native callback would call into freed code.
            acqCallbackDelegate = AcqCallback;

            var cs = new LnrdCaptureSettingsStruct();
            cs.cbfunc = Marshal.GetFunctionPointerForDelegate(acqCallbackDelegate);
            cs.cbparm = IntPtr.Zero;
            cs.progressfunc = IntPtr.Zero;
            cs.progressparm = IntPtr.Zero;
            cs.trig = LnrdCaptureTriggerEnum.TRIGGER_NOT_USED;
            cs.skip_frames = 0;
            cs.num_lnrd_buffers = nLeonardoBuffers;
            cs.capt_mode = lineScan
                ? LnrdCaptureModeEnum.CAPTUREMODE_CONTINUOUS_LINESCAN
                : LnrdCaptureModeEnum.CAPTUREMODE_CONTINUOUS;

            cs.size = Marshal.SizeOf(cs);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_INIT_CAPTURE, ref cs);

            LogInformationOrThrowOnError((int) status, "Setting capture parameters", "LnrdCaptureSettings", false);
        }

        protected void LnrdCaptureSettingsFull(bool lineScan)
        {
            // Both delegates are kept in fields for the same reason: the driver calls them through
            // raw function pointers after this method returns.
            acqCallbackDelegate = AcqCallback;
            acqUpdateDelegate = AcqUpdateProgressCallback;

            var cs = new LnrdCaptureSettingsStruct();
            cs.cbfunc = Marshal.GetFunctionPointerForDelegate(acqCallbackDelegate);
            cs.cbparm = IntPtr.Zero;
            cs.progressfunc = Marshal.GetFunctionPointerForDelegate(acqUpdateDelegate);
            cs.progressparm = IntPtr.Zero;
            cs.trig = LnrdCaptureTriggerEnum.TRIGGER_NOT_USED;
            cs.skip_frames = 0;
            cs.num_lnrd_buffers = nLeonardoBuffers;
            cs.capt_mode = lineScan
                ? LnrdCaptureModeEnum.CAPTUREMODE_CONTINUOUS_LINESCAN
                : LnrdCaptureModeEnum.CAPTUREMODE_CONTINUOUS;
            cs.size = Marshal.SizeOf(cs);

            // The registry value "firmware" under the user's LnrdLib key is pointed at this
            // directory only for the duration of the LNRDF_INIT_CAPTURE call. After the call it is
            // put back to the earlier value, whether the call succeeded or not.
            string fwDir = @"C:\Program Files\ARVOO\Leonardo\firmware\";

            string currentFwDir = "";
            var isFwDownloadNeeded = false;
            RegistryKey regkey =
                RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                    .OpenSubKey(@"Software\ARVOO Engineering\LnrdLib", true);
            // If the firmware directory or the registry key is missing, a failure is reported as
            // missing application files instead of the driver status.
            if (!Directory.Exists(fwDir) || regkey == null)
                isFwDownloadNeeded = true;

            //
            // A firmware for built for a station is supposed to
            // unload the ones for other stations.
            // However, sometimes this is not happening (e.g. when Ctrl-Alt-Del is used to 
            // terminate the process.
            // In these cases, another firmware is loaded over the
            // first. One strange issue is that a firmware can be loaded
            // also over a firmware with different sensor resolution!
            //
            if (regkey != null)
            {
                // The earlier value is saved so it can be put back. If the value was absent, the
                // cast gives null, and the value is removed again afterwards.
                currentFwDir = (string) regkey.GetValue("firmware");
                regkey.SetValue("firmware", fwDir);
            }

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_INIT_CAPTURE, ref cs);

            // The value is put back before the status is checked, so a failed init still leaves
            // the earlier setting in the registry.
            if (regkey != null)
            {
                if (currentFwDir != null)
                    regkey.SetValue("firmware", currentFwDir);
                else
                    regkey.DeleteValue("firmware", false);
            }
            if (status == ArvooRetValueEnum.SUCCESS)
                Log(LoggingEventType.Information, GetSuccessMessage("Setting capture parameters"),
                    "LnrdCaptureSettingsFull");
            else
            {
                string msg = isFwDownloadNeeded
                    ? "One or more application files are missing or corrupted. Please contact technical support."
                    : GetErrorMessage((int) status, "Setting capture parameters");
                Log(LoggingEventType.Error, msg, "LnrdCaptureSettingsFull");
                throw new AcqBoardException(msg);
            }
        }

        protected void LnrdSetUseDval(bool useDval)
        {
            // The driver takes the flag as a 32-bit 1 or 0.
            uint use_dval = useDval ? 1u : 0u;

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_USE_DVAL, ref use_dval);
            LogInformationOrThrowOnError((int) status, "Setting DVAL use", "LnrdSetUseDval", false);
        }

        protected void LnrdInitDMA()
        {
            // Three tries with fewer and fewer flags: cached contiguous memory, then contiguous
            // only, then no flags. Only if all three fail is an exception thrown; the first two
            // failures are logged as warnings.
            var v = new LnrdInitDMAStruct();
            // The count must match the wrap of idxHostBuffer in AcqCallback, and the nHostBuffers
            // of 10 asked for in LnrdMemSettings.
            v.nBuffers = MAX_N_HOST_BUFFER;
            v.DMAType = LnrdDMATypesEnum.DMATYPE_FRAMES;
            v.Flags = (uint) (DMA_BUFF_CACHE | DMA_CONT_MEM);
            v.size = Marshal.SizeOf(v);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_INIT_DMA, ref v);
            if (status != ArvooRetValueEnum.SUCCESS)
            {
                Log(LoggingEventType.Warning,
                    string.Concat("Error in initializing DMA at the 1st attempt - ", status), "LnrdInitDMA");
                v.Flags = (uint) DMA_CONT_MEM;
                lock (syncRoot)
                    status =
                        (ArvooRetValueEnum)
                            LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_INIT_DMA, ref v);
                if (status != ArvooRetValueEnum.SUCCESS)
                {
                    Log(LoggingEventType.Warning,
                        string.Concat("Error in initializing DMA at the 2nd attempt - ", status), "LnrdInitDMA");
                    v.Flags = 0;
                    lock (syncRoot)
                        status =
                            (ArvooRetValueEnum)
                                LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_INIT_DMA, ref v);

                    if (status != ArvooRetValueEnum.SUCCESS)
                    {
                        Log(LoggingEventType.Error,
                            string.Concat("Impossible to initialize the DMA with any of the 3 attempts - ", status),
                            "LnrdInitDMA");
                        string msg =
                            "OS memory allocation error!\n\n" +
                            "You may try to free up your memory by closing other " +
                            "running processes; if the error persist you may need to restart the computer.\n\n" +
                            "Please note that the acquisition board is capable to address only the lowest 4GB of the computer memory.";
                        throw new AcqBoardException(msg);
                    }
                }
            }
            Log(LoggingEventType.Information, "DMA successfully initialized.", "LnrdInitDMA");
        }

        /// <summary>
        /// Sets the driver's interrupt and capture threads to high priority through
        /// LNRDF_SET_THREAD_PRIO.
        /// </summary>
        protected void LnrdThreadPrio()
        {
            // Added to allow max priority
            var prio = new LnrdThreadPrioStruct();
            prio.prio_ll_interr = (int) WinThreadPrio.THREAD_PRIORITY_HIGHEST;
            prio.prio_capt_a = (int) WinThreadPrio.THREAD_PRIORITY_HIGHEST;
            prio.prio_capt_b = (int) WinThreadPrio.THREAD_PRIORITY_ABOVE_NORMAL;
            prio.prio_mips = (int) WinThreadPrio.THREAD_PRIORITY_NORMAL;
            prio.prio_gp = (int) WinThreadPrio.THREAD_PRIORITY_ABOVE_NORMAL;

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_THREAD_PRIO,
                            ref prio);
            LogInformationOrThrowOnError((int) status, "Setting thread priority", "LnrdThreadPrio", false);
        }

        /// <summary>
        /// acqStopping is cleared and acqFirstCycle set before capture starts, so the first
        /// callback already sees them. AcqCallback also calls this to restart after an overflow.
        /// </summary>
        protected void LnrdStart()
        {
            acqStopping = false;
            acqFirstCycle = true;

            uint start = 1;

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_STARTSTOP_CAPTURE,
                            ref start);
            LogInformationOrThrowOnError((int) status, "Starting the acquisition", "LnrdStart", false);
        }

        /// <summary>
        /// The flag is set before the stop call, so callbacks that arrive during or after the stop
        /// leave before starting a DMA.
        /// </summary>
        protected void LnrdStop()
        {
            acqStopping = true;

            uint stop = 0;

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDF_STARTSTOP_CAPTURE,
                            ref stop);
            LogInformationOrThrowOnError((int) status, "Stopping the acquisition", "LnrdStop", false);
        }

        /// <summary>
        /// Reads 4 bytes at user-key address 0 and reads them as an Int32 in machine byte order.
        /// The native buffer is freed before the status is checked, so it is released even on
        /// failure. On failure the value returned is built from the zeroed buffer, but the throw
        /// comes first when the status is an error.
        /// </summary>
        protected Int32 LnrdReadSN()
        {
            Int32 sn;
            Byte[] sbuf = new Byte[4];

            IntPtr pMem = Marshal.AllocHGlobal(sbuf.Length);
            // The unmanaged block is filled from the zeroed array, so the bytes hold 0 if the
            // driver writes nothing.
            Marshal.Copy(sbuf, 0, pMem, sbuf.Length);

            var sr = new LnrdUsrKeyStruct();
            sr.addr = 0;
            sr.pdata = pMem;
            sr.size_bytes = sbuf.Length;
            sr.size = Marshal.SizeOf(sr);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFunc(leonardoHandle, LnrdFuncTypeEnum.LNRDIF_GET_USR_KEY, ref sr);

            Marshal.Copy(sr.pdata, sbuf, 0, sbuf.Length);
            sn = BitConverter.ToInt32(sbuf, 0);

            Marshal.FreeHGlobal(pMem);

            LogInformationOrThrowOnError((int) status, "Reading the S/N", "LnrdReadSN", false);
            return sn;
        }

        /// <summary>
        /// UARTMODE_ONBOARD is the only mode used. The progress callback sets it again when
        /// firmware loading reaches 100.
        /// </summary>
        protected void LnrdUartMode()
        {
            var m = new LnrdUartModeStruct();
            // No other available modes
            m.mode = LnrdUartModesEnum.UARTMODE_ONBOARD;
            m.size = Marshal.SizeOf(m);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status = (ArvooRetValueEnum)LnrdNativeMethods.LnrdFuncS(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_UARTMODE, ref m, 0);
            LogInformationOrThrowOnError((int) status, "Setting UART mode", "LnrdUartMode", false);
        }

        protected void LnrdUartSettings(BcSerialPort bcSerialPort)
        {
            var s = new LnrdUartSettingsStruct();
            // Each cast keeps the number unchanged. BcSerialPort must therefore supply the
            // driver's index values (for example 5 for 9600 baud, 3 for 8 data bits), not raw baud
            // rates or bit counts.
            s.baudrate = (LnrdBaudrateEnum) bcSerialPort.BaudRate;
            s.parity = (LnrdParityEnum) bcSerialPort.Parity;
            s.stopbits = (LnrdStopbitsEnum) bcSerialPort.StopBits;
            s.charlength = (LnrdCharLengthEnum) bcSerialPort.DataBits;
            s.size = Marshal.SizeOf(s);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFuncS(leonardoHandle, LnrdFuncTypeEnum.LNRDF_SET_UARTSETTINGS,
                            ref s, 0);
            LogInformationOrThrowOnError((int) status, "Setting UART parameters", "LnrdUartSettings", true);
        }

        protected void LnrdUartWrite(Byte[] data)
        {
            // The array is pinned so its address stays fixed while the driver reads it. It is
            // freed right after the call, before any error is thrown.
            var pData = GCHandle.Alloc(data, GCHandleType.Pinned);

            var rw = new LnrdUartReadWriteStruct();
            rw.buffer = pData.AddrOfPinnedObject();
            rw.buffersize = (UInt32) data.Length;
            rw.nbytes = (UInt32) data.Length;
            rw.size = Marshal.SizeOf(rw);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFuncS(leonardoHandle, LnrdFuncTypeEnum.LNRDF_WRITE_UART, ref rw, 0);

            pData.Free();

            ThrowOnError((int) status, "Writing data to the UART", "LnrdUartWrite");
        }

        /// <summary>
        /// The driver sets nbytes to the number of bytes actually read, at most maxLength. The
        /// result is trimmed to that, so an empty UART gives an empty array.
        /// </summary>
        protected void LnrdUartRead(out Byte[] data, int maxLength)
        {
            Byte[] buff = new Byte[maxLength];
            GCHandle pData = GCHandle.Alloc(buff, GCHandleType.Pinned);

            var rw = new LnrdUartReadWriteStruct();
            rw.buffer = pData.AddrOfPinnedObject();
            rw.buffersize = (UInt32) maxLength;
            rw.size = Marshal.SizeOf(rw);

            ArvooRetValueEnum status;
            lock (syncRoot)
                status =
                    (ArvooRetValueEnum)
                        LnrdNativeMethods.LnrdFuncS(leonardoHandle, LnrdFuncTypeEnum.LNRDF_READ_UART, ref rw, 0);

            // The array is unpinned before the status check, so a failed read does not leave it
            // pinned.
            pData.Free();

            ThrowOnError((int) status, "Reading data from the UART", "LnrdUartRead");

            // This is reached only when ThrowOnError did not throw, so the data array is left
            // unset on failure.
            data = new Byte[rw.nbytes];
            Array.Copy(buff, data, rw.nbytes);
        }

        #endregion
    }
}
