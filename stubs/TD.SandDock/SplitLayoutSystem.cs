// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// Shares its area among its parts: stacked top to bottom when Horizontal, side by side when
    /// Vertical, each in proportion to its WorkingSize. Parts with nothing open take no room.
    /// </summary>
    public class SplitLayoutSystem : LayoutSystemBase
    {
        internal const int Gap = 4;

        internal readonly List<LayoutSystemBase> LayoutSystems;
        private readonly Orientation splitMode;

        public SplitLayoutSystem(SizeF workingSize, Orientation splitMode, LayoutSystemBase[] layoutSystems)
            : base(workingSize)
        {
            this.splitMode = splitMode;
            LayoutSystems = new List<LayoutSystemBase>(layoutSystems);
        }

        internal override bool HasOpenControls
        {
            get { return LayoutSystems.Exists(l => l.HasOpenControls); }
        }

        internal override void Attach(DockContainer container)
        {
            base.Attach(container);
            foreach (LayoutSystemBase layoutSystem in LayoutSystems)
                layoutSystem.Attach(container);
        }

        internal override void ShowSelected()
        {
            foreach (LayoutSystemBase layoutSystem in LayoutSystems)
                layoutSystem.ShowSelected();
        }

        internal override void Paint(Graphics graphics)
        {
            foreach (LayoutSystemBase layoutSystem in LayoutSystems.FindAll(l => l.HasOpenControls))
                layoutSystem.Paint(graphics);
        }

        internal override bool MouseDown(MouseEventArgs e)
        {
            return LayoutSystems.FindAll(l => l.HasOpenControls).Exists(l => l.MouseDown(e));
        }

        internal override void Layout(Rectangle bounds)
        {
            List<LayoutSystemBase> shown = LayoutSystems.FindAll(l => l.HasOpenControls);
            bool stacked = splitMode == Orientation.Horizontal;
            float total = 0;
            foreach (LayoutSystemBase layoutSystem in shown)
                total += stacked ? layoutSystem.WorkingSize.Height : layoutSystem.WorkingSize.Width;

            int length = (stacked ? bounds.Height : bounds.Width) - Gap * (shown.Count - 1);
            int position = stacked ? bounds.Top : bounds.Left;
            for (int i = 0; i < shown.Count; i++)
            {
                float weight = stacked ? shown[i].WorkingSize.Height : shown[i].WorkingSize.Width;
                int end = stacked ? bounds.Bottom : bounds.Right;
                int size = i == shown.Count - 1 ? end - position : (int)(length * weight / total);
                shown[i].Layout(stacked
                    ? new Rectangle(bounds.Left, position, bounds.Width, size)
                    : new Rectangle(position, bounds.Top, size, bounds.Height));
                position += size + Gap;
            }
        }
    }
}
