// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
namespace TD.SandDock
{
    /// <summary>
    /// The sides a window may be docked at. A window opened for the first time goes to the first
    /// side allowed, in the order left, right, top, bottom.
    /// </summary>
    public class DockingRules
    {
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool AllowDockBottom { get; set; } = true;
        /// <summary>Kept only: windows are never floated.</summary>
        public bool AllowFloat { get; set; } = true;
        /// <summary>Kept only: windows are tabbed together only where a layout system lists them so.</summary>
        public bool AllowTab { get; set; } = true;
    }
}
