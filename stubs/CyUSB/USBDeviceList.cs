// Stand-in for the CyUSB library of Cypress (not served by any registry): only the members that
// BioCAMUSB calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyUSB
{
    /// <summary>
    /// The devices bound to the drivers of a device mask. The CyUSB driver is a Windows kernel
    /// driver that this machine does not have, so the list is empty and never changes.
    /// </summary>
    public class USBDeviceList : IEnumerable, IDisposable
    {
        private readonly List<USBDevice> devices = new List<USBDevice>();

        public USBDeviceList(byte deviceMask)
        {
        }

        public event EventHandler DeviceAttached;

        public event EventHandler DeviceRemoved;

        public IEnumerator GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        public void Dispose()
        {
            foreach (USBDevice device in devices)
                device.Dispose();
            devices.Clear();
        }
    }
}
