// Stand-in for the CyUSB library of Cypress (not served by any registry): only the members that
// BioCAMUSB calls.
using System;

namespace CyUSB
{
    /// <summary>
    /// A device of a device list.
    /// </summary>
    public abstract class USBDevice : IDisposable
    {
        protected USBDevice(int vendorID, int productID)
        {
            VendorID = vendorID;
            ProductID = productID;
        }

        public int VendorID { get; }

        public int ProductID { get; }

        public abstract void Dispose();
    }

    /// <summary>
    /// A device bound to the CyUSB driver. The stand-in has no such driver, so no device lists
    /// one; a device once disposed reports its handle as closed.
    /// </summary>
    public class CyUSBDevice : USBDevice
    {
        private IntPtr deviceHandle;

        internal CyUSBDevice(int vendorID, int productID, IntPtr deviceHandle)
            : base(vendorID, productID)
        {
            this.deviceHandle = deviceHandle;
        }

        /// <summary>
        /// Handle of the open device; throws once the device is closed.
        /// </summary>
        public IntPtr DeviceHandle
        {
            get
            {
                if (deviceHandle == IntPtr.Zero)
                    throw new ObjectDisposedException(nameof(CyUSBDevice));
                return deviceHandle;
            }
        }

        /// <summary>
        /// Returns the bulk endpoint of the given address.
        /// </summary>
        public CyBulkEndPoint EndPointOf(byte address)
        {
            return new CyBulkEndPoint();
        }

        public override void Dispose()
        {
            deviceHandle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// A bulk endpoint of a device.
    /// </summary>
    public class CyBulkEndPoint
    {
        internal CyBulkEndPoint()
        {
        }

        /// <summary>
        /// Milliseconds a transfer may take.
        /// </summary>
        public uint TimeOut { get; set; }

        /// <summary>
        /// Sends len bytes of buf; len gets the count sent. With no driver to talk to, nothing
        /// reaches the device: the transfer fails with 0 bytes sent.
        /// </summary>
        public bool XferData(ref byte[] buf, ref int len)
        {
            len = 0;
            return false;
        }
    }
}
