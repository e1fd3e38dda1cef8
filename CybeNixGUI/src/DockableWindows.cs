/*
 * A serializable enumeration naming the two windows that can be docked.
 */
using System;

namespace CybeNix.GUI
{
    [Serializable]
    public enum DockableWindows
    {
        ChsManager,
        Settings
    }
}
