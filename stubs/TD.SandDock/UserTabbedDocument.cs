// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
namespace TD.SandDock
{
    /// <summary>
    /// A document shown as a tab in the centre of its manager's host; closing it removes the tab
    /// and disposes the document.
    /// </summary>
    public class UserTabbedDocument : DockControl
    {
        internal override void OnClosed()
        {
            LayoutSystem.Remove(this);
            Dispose();
        }
    }
}
