/*
 * Holds two changeable link flags, USB and CameraLink, set first by the constructor, and from them
 * tells whether either link is down.
 */
namespace FwUpgrade
{
    internal class ConnectionsStatus
    {
        #region --- members ---

        private bool usbConnected;
        private bool cameraLinkConnected;

        #endregion

        #region --- constructor ---

        public ConnectionsStatus(bool usbConnected, bool cameraLinkConnected)
        {
            this.usbConnected = usbConnected;
            this.cameraLinkConnected = cameraLinkConnected;
        }

        #endregion

        #region --- properties ---

        public bool UsbConnected
        {
            get { return usbConnected; }
            set { usbConnected = value; }
        }

        public bool CameraLinkConnected
        {
            get { return cameraLinkConnected; }
            set { cameraLinkConnected = value; }
        }

        /// <summary>
        /// True when at least one flag is false. For example, USB true and CameraLink false gives
        /// true; only both true gives false.
        /// </summary>
        public bool IsAnyConnectionLost
        {
            get { return !usbConnected || !cameraLinkConnected; }
        }

        #endregion
    }
}
