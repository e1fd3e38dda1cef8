/*
 * Holds the command and message byte codes, fixed byte sequences and timeouts used in exchanges
 * with the device. The multi-byte immediate commands are static arrays set once by the static
 * constructor. The single-byte codes and timeouts are virtual instance properties, reached through
 * the shared Instance, so a subclass can replace any value. BcConstLegacy derives from BcConst and
 * adds filter-constant and data-type codes.
 */
namespace CybeNix.Acquisition
{

    // Bc stands for BioCam
    public class BcConst
    {
        #region Immediate commands

        /// <summary>
        /// Imm_GET_HW_VERSION and Imm_GET_FW_VERSION are four bytes each and differ only in their
        /// first byte; Imm_RESET_SERIAL is eight identical bytes.
        /// </summary>
        public static readonly byte[] Imm_GET_HW_VERSION;
        public static readonly byte[] Imm_GET_FW_VERSION;
        public static readonly byte[] Imm_RESET_SERIAL;

        /// <summary>
        /// headBytes + [Byte: version; Byte: sep]
        /// </summary>
        public static readonly byte[] Imm_HW_FW_VERSION_HEADER;

        /// <summary>
        /// Runs once, before the first use of any static member, so callers never see these arrays
        /// as null.
        /// </summary>
        static BcConst()
        {
            Imm_GET_HW_VERSION = new byte[4] { 1, 0, 0, 0 };
            Imm_GET_FW_VERSION = new byte[4] { 2, 0, 0, 0 };
            Imm_RESET_SERIAL = new byte[8] { 3, 3, 3, 3, 3, 3, 3, 3 };
            Imm_HW_FW_VERSION_HEADER = new byte[2] { (byte)'2', (byte)'3' };//{[byte4-H/F], '2'}, {[subsequent single Byte = version]}, {'3'}
        }

        #endregion


        // milli sec
        public virtual int Var_MSG_TIMEOUT { get { return 150; } }

        // erase turn around about 66 sec in parallel; roughly100 sec for sequential
        public virtual int Var_ERASE_TIMEOUT { get { return 90000; } }

        /// <summary>
        /// The instance is built once during type initialization and is always a plain BcConst.
        /// Subclass overrides, and members that only BcConstLegacy declares, are reached only
        /// through a subclass instance that the caller creates.
        /// </summary>
        public static BcConst Instance { get { return instance; } }
        private static readonly BcConst instance = new BcConst();

        #region BC commands

        /// <summary>
        /// Cmd_CHK_CONNECTION and Cmd_ZERO_ADDR share the value 0, so code that compares a byte
        /// against one of them also matches the other.
        /// </summary>
        public virtual byte Cmd_CHK_CONNECTION { get { return 0; } }
        /// <summary>
        /// The acquisition control codes form the block 98 to 103 (trim 98, gain 99, calibrate 100,
        /// ROI 101, start 102, stop 103), while Cmd_RESETROI sits apart at 18.
        /// </summary>
        public virtual byte Cmd_TRIM_ADDR { get { return 98; } }
        public virtual byte Cmd_CALIBRATE_ADDR { get { return 100; } }
        public virtual byte Cmd_SETGAIN_ADDR { get { return 99; } }
        public virtual byte Cmd_START_ADDR { get { return 102; } }
        public virtual byte Cmd_STOP_ADDR { get { return 103; } }
        public virtual byte Cmd_SETROI { get { return 101; } }
        public virtual byte Cmd_RESETROI { get { return 18; } }

        #region chip test mode commands

        // enter manual mode (=chip test mode)
        public virtual byte Cmd_CHIP_TEST_MODE_ON { get { return 120; } }
        // return to maximum load mode (emergency exit from chip test mode)
        public virtual byte Cmd_CHIP_TEST_MODE_OFF { get { return 121; } }
        // switch (off->on, on->off)
        public virtual byte Cmd_ZERO_ADDR { get { return 0; } }
        // switch calibration pixel input on
        public virtual byte Cmd_CALPIX_ON_ADDR { get { return 128; } }
        // switch calibration pixel input off
        public virtual byte Cmd_CALPIX_OFF_ADDR { get { return 129; } }
        // switch electrode switch input on
        public virtual byte Cmd_CALELE_ON_ADDR { get { return 130; } }
        // switch electrode switch input off
        public virtual byte Cmd_CALELE_OFF_ADDR { get { return 131; } }
        // switch current output on
        public virtual byte Cmd_CALOUT_ON_ADDR { get { return 132; } }
        // switch current output off
        public virtual byte Cmd_CALOUT_OFF_ADDR { get { return 133; } }
        // acquire single pixel (without glsh and trigger)
        public virtual byte Cmd_SINGPIXACQ_ADDR { get { return 134; } }
        // glsh switch input on
        public virtual byte Cmd_GLSH_ON_ADDR { get { return 144; } }
        // glsh switch input off
        public virtual byte Cmd_GLSH_OFF_ADDR { get { return 145; } }

        #endregion chip test mode commands

        // Cmd_SET_FRAME_RATE=Cmd_SET_RAW_MODE;
        public virtual byte Cmd_SET_FRAME_RATE { get { return 33; } } 
        /// <summary>
        /// Cmd_SET_RAW_MODE and Cmd_SET_FRAME_RATE both return 33. Overriding one of them in a
        /// subclass leaves the other unchanged, so a subclass must override both to keep them
        /// equal.
        /// </summary>
        public virtual byte Cmd_SET_FILTER_MODE { get { return 32; } }
        public virtual byte Cmd_SET_RAW_MODE { get { return 33; } }  
        /// <summary>
        /// Follows filter mode 32 and raw mode 33 as the next consecutive code.
        /// </summary>
        public virtual byte Cmd_START_ADDR_HIGHRATE { get { return 34; } }

        /// <summary>
        /// The temperature codes are scattered (read 200, set 170), except enable and disable,
        /// which are adjacent at 248 and 249.
        /// </summary>
        public virtual byte Cmd_READ_TEMPERATURE { get { return 200; } } 
        public virtual byte Cmd_SET_TEMPERATURE { get { return 170; } } 
        public virtual byte Cmd_ENABLE_TEMPERATURE { get { return 248; } } 
        public virtual byte Cmd_DISABLE_TEMPERATURE { get { return 249; } } 

        /// <summary>
        /// The acknowledge and error codes are consecutive, 50 to 52.
        /// </summary>
        public virtual byte Cmd_ACK_DOING { get { return 50; } } 
        public virtual byte Cmd_ACK_DONE { get { return 51; } } 
        public virtual byte Cmd_ERROR { get { return 52; } } 

        public virtual byte Cmd_GET_FPGA_STATUS { get { return 250; } }


        public virtual byte Cmd_SYS_CHANNEL_OFF { get { return 40; } }
        public virtual byte Cmd_SET_SYS_CHANNEL { get { return 41; } }


        /// <summary>
        /// The analog IO codes run from 80 to 85 and from 88 to 90. The two values in between, 86
        /// and 87, belong to Cmd_REF_OFFSET_OFF and Cmd_REF_OFFSET_ON.
        /// </summary>
        public virtual byte Cmd_RESET_ANALOG_IO { get { return 80; } }
        public virtual byte Cmd_SET_ANALOG_IO_STIM_CHANNEL { get { return 81; } } 

        public virtual byte Cmd_SET_ANALOG_IO_CHANNEL_OUTPUT { get { return 82; } } 
        public virtual byte Cmd_SET_ANALOG_IO_TRIG_DELAY { get { return 83; } } 
        public virtual byte Cmd_SET_ANALOG_IO_TRIG_LEVEL { get { return 84; } } 
        public virtual byte Cmd_SET_ANALOG_IO_TRIG_ON { get { return 85; } } 


        public virtual byte Cmd_SET_ANALOG_IO_CHANNEL_INPUT { get { return 88; } } 
        public virtual byte Cmd_SET_ANALOG_IO_SYS_CH_ON { get { return 89; } } 
        public virtual byte Cmd_SET_ANALOG_IO_SYS_CH_OFF { get { return 90; } }

        /// <summary>
        /// The enabled and disabled codes are an adjacent pair, 108 and 109.
        /// </summary>
        public virtual byte Cmd_SKIP_SAMPLE_ENABLED { get { return 108; } }
        public virtual byte Cmd_SKIP_SAMPLE_DISABLED { get { return 109; } } 

        public virtual byte Cmd_REF_OFFSET_OFF { get { return 86; } }
        public virtual byte Cmd_REF_OFFSET_ON { get { return 87; } }

        /// <summary>
        /// The coefficient codes are not contiguous: B1 is 17, B0 is 28, D1 is 29, D2 is 30 and A1
        /// is 31.
        /// </summary>
        public virtual byte Cmd_SET_HP_COEF_A1 { get { return 31; } }
        public virtual byte Cmd_SET_HP_COEF_B0 { get { return 28; } }
        public virtual byte Cmd_SET_HP_COEF_B1 { get { return 17; } }
        public virtual byte Cmd_SET_HP_COEF_D1 { get { return 29; } }
        public virtual byte Cmd_SET_HP_COEF_D2 { get { return 30; } }

        /// <summary>
        /// The chip tag codes are reset 220, write 221, read 222 and set page 227.
        /// Var_CHIP_TAG_LENGTH below gives 256 as the tag length.
        /// </summary>
        public virtual byte Cmd_CHIP_TAG_RESET { get { return 220; } } 
        public virtual byte Cmd_CHIP_TAG_READ { get { return 222; } } 
        public virtual byte Cmd_CHIP_TAG_WRITE { get { return 221; } }
        public virtual byte Cmd_CHIP_TAG_SETPAGE { get { return 227; } }

        public virtual byte Cmd_SET_REFERENCE_OFFSET { get { return 92; } } 


        public virtual int Var_CHIP_TAG_LENGTH { get { return 256; } }
        

        // erase ascii starts
        public virtual byte[] Cmd_ERASE_FIRMWARE { get { return new byte[] { 165, 204, 170, 240 }; } }

        #endregion
        #region BC messages
        // Trim pixel addresses start
        public virtual byte Msg_TRIM_PIX_DEFAULT { get { return 216; } }
        /// <summary>
        /// Two above Msg_TRIM_PIX_DEFAULT (216).
        /// </summary>
        public virtual byte Msg_TRIM_PIX_2 { get { return 218; } }


        /// <summary>
        /// The gain codes are 0 to 3, in the order of the gains in their names, so they fit in bits
        /// 0 and 1.
        /// </summary>
        public virtual byte Msg_GAIN_1 { get { return 0; } }
        public virtual byte Msg_GAIN_4 { get { return 1; } }
        public virtual byte Msg_GAIN_8 { get { return 2; } }
        public virtual byte Msg_GAIN_16 { get { return 3; } }

        /// <summary>
        /// The divider codes are the selector 0 to 3 shifted left by six, so they use only bits 6
        /// and 7 and leave bits 0 to 5 clear. For example, DIV_4 is 2 &lt;&lt; 6 = 128.
        /// </summary>
        public virtual byte Msg_FRAME_RATE_DIV_1 { get { return 0; } }
        public virtual byte Msg_FRAME_RATE_DIV_2 { get { return 64; } }
        public virtual byte Msg_FRAME_RATE_DIV_4 { get { return 128; } }
        public virtual byte Msg_FRAME_RATE_DIV_8 { get { return 192; } }
        #endregion
    }

    /// <summary>
    /// info on Two BCs
    /// base 1...old BC info (with the loc fix ~Jul 2010)
    /// </summary>
    public class BcConstLegacy : BcConst
    {
        /// <summary>
        /// The filter constant codes run from 97 to 102 in the order of the numbers in their names.
        /// These values coincide with base-class command codes such as Cmd_TRIM_ADDR (98) and
        /// Cmd_START_ADDR (102), so a byte's meaning depends on where it is used.
        /// </summary>
        public virtual byte Msg_FILTER_CONST_758 { get { return 97; } }
        public virtual byte Msg_FILTER_CONST_1517 { get { return 98; } }
        public virtual byte Msg_FILTER_CONST_3034 { get { return 99; } }
        public virtual byte Msg_FILTER_CONST_6068 { get { return 100; } }
        public virtual byte Msg_FILTER_CONST_12136 { get { return 101; } }
        public virtual byte Msg_FILTER_CONST_24272 { get { return 102; } }


        /// <summary>
        /// These follow the same bit 6 and 7 pattern as the frame-rate divider codes: 0 to 3
        /// shifted left by six, giving 0, 64, 128 and 192.
        /// </summary>
        public virtual byte Msg_DATA_TYPE_RAW { get { return 0; } }
        public virtual byte Msg_DATA_TYPE_FILTERED { get { return 64; } }
        public virtual byte Msg_DATA_TYPE_RAW_AND_FILTERED_PIXEL { get { return 128; } }
        public virtual byte Msg_DATA_TYPE_RAW_AND_FILTERED_LINE { get { return 192; } }
    }

}
