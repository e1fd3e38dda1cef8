/*
 * Declares the BioCAM model whose USB product ID is 0x8801.
 */
namespace BioCAMUSB {
    public class BioCAM4K : BioCAM {



        public BioCAM4K(CyUSB.CyUSBDevice cyUSBDev) : base(cyUSBDev) { }


        public const int _PID = 0x8801;

        public override int PID {
            get { return _PID; }
        }
    }
}
