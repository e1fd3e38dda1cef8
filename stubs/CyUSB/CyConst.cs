// Stand-in for the CyUSB library of Cypress (not served by any registry): only the members that
// BioCAMUSB calls.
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
        /// Registers the interface GUID of a customer driver for a device class. The stand-in has
        /// no driver to bind, so the registration changes nothing.
        /// </summary>
        public static void SetCustomerGUID(string classGuid, string driverGuid)
        {
        }
    }
}
