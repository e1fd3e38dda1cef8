// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// A part of a DockContainer's area. WorkingSize is the size the part was given; a split
    /// shares its area among its parts in proportion to it.
    /// </summary>
    public abstract class LayoutSystemBase
    {
        protected LayoutSystemBase(SizeF workingSize)
        {
            WorkingSize = workingSize;
        }

        public SizeF WorkingSize { get; set; }

        internal DockContainer Container { get; private set; }

        internal abstract bool HasOpenControls { get; }

        /// <summary>Places the open controls of this part in the bounds given.</summary>
        internal abstract void Layout(Rectangle bounds);

        /// <summary>Shows the selected open control of each place and hides the others.</summary>
        internal abstract void ShowSelected();

        internal abstract void Paint(Graphics graphics);

        /// <summary>Handles a click in the strip of a shown part; true when the click was there.</summary>
        internal abstract bool MouseDown(MouseEventArgs e);

        internal virtual void Attach(DockContainer container)
        {
            Container = container;
        }
    }
}
