// Stand-in for the CyUSB library of Cypress (not served by any registry): only the members that
// 001_BioCAMUSB calls.
using System.Collections.Generic;

namespace CyUSB
{
    /// <summary>
    /// Constants and driver registration of the library.
    /// </summary>
    public static class CyConst
    {
        /// <summary>
        /// Device mask for devices bound to the CyUSB driver.
        /// </summary>
        public const byte DEVICES_CYUSB = 0x01;

        /// <summary>
        /// Driver interface GUIDs registered per device class GUID.
        /// </summary>
        internal static readonly Dictionary<string, string> CustomerGuids = new Dictionary<string, string>();

        /// <summary>
        /// Registers the interface GUID of a customer driver for a device class, so that the next
        /// device lists look for devices bound to that driver.
        /// </summary>
        public static void SetCustomerGUID(string classGuid, string driverGuid)
        {
            lock (CustomerGuids)
            {
                CustomerGuids[classGuid] = driverGuid;
            }
        }
    }
}
