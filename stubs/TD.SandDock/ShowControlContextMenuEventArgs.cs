// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System;
using System.Drawing;

namespace TD.SandDock
{
    public delegate void ShowControlContextMenuEventHandler(object sender, ShowControlContextMenuEventArgs e);

    /// <summary>
    /// Raised when the title or tab of a window is right-clicked: the window, and the point
    /// clicked in the window's own coordinates.
    /// </summary>
    public class ShowControlContextMenuEventArgs : EventArgs
    {
        public ShowControlContextMenuEventArgs(DockControl dockControl, Point position)
        {
            DockControl = dockControl;
            Position = position;
        }

        public DockControl DockControl { get; }
        public Point Position { get; }
    }
}
