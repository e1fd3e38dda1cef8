/*
 * A serializable enumeration that tells offline windows from online windows.
 */
using System;

namespace CybeNix.GUI
{
    [Serializable]
    public enum WindowTypes
    {
        OfflineWindow,
        OnlineWindow
    }
}
