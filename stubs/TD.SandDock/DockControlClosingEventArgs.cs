// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System.ComponentModel;

namespace TD.SandDock
{
    public delegate void DockControlClosingEventHandler(object sender, DockControlClosingEventArgs e);

    /// <summary>
    /// Raised by DockControl.Close before the control is closed; setting Cancel keeps it open.
    /// </summary>
    public class DockControlClosingEventArgs : CancelEventArgs
    {
    }
}
