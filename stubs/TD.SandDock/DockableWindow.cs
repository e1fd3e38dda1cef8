// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
namespace TD.SandDock
{
    /// <summary>
    /// A tool window docked at a side; closing it only hides it, and Open shows it again in place.
    /// </summary>
    public class DockableWindow : DockControl
    {
    }
}
