// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// Holds one or more controls that share one place: a strip on top shows a tab for each open
    /// control (with a close box for the selected one where it may be closed), and the selected
    /// control fills the rest.
    /// </summary>
    public class ControlLayoutSystem : LayoutSystemBase
    {
        private const int CloseBoxSize = 14;

        internal readonly List<DockControl> Controls;
        private DockControl selected;
        private Rectangle strip;
        private Rectangle closeBox;
        private readonly List<Rectangle> tabs = new List<Rectangle>();

        public ControlLayoutSystem(SizeF workingSize, DockControl[] controls, DockControl selectedControl)
            : base(workingSize)
        {
            Controls = new List<DockControl>(controls);
            foreach (DockControl control in controls)
            {
                control.LayoutSystem = this;
                control.isOpen = true;
            }
            selected = selectedControl;
        }

        internal DockControl SelectedControl
        {
            get { return selected; }
        }

        internal override bool HasOpenControls
        {
            get { return Controls.Exists(c => c.isOpen); }
        }

        internal void Add(DockControl control)
        {
            Controls.Add(control);
            control.LayoutSystem = this;
            if (Container != null)
                Container.Controls.Add(control);
        }

        internal void Remove(DockControl control)
        {
            Controls.Remove(control);
            control.LayoutSystem = null;
            if (Container != null)
                Container.Controls.Remove(control);
            if (selected == control)
                Select(Controls.Find(c => c.isOpen));
        }

        /// <summary>Brings a control to the front of this place and shows it.</summary>
        internal void Select(DockControl control)
        {
            DockControl previous = selected;
            selected = control;
            if (Container != null)
            {
                Container.ShowSelected();
                if (previous != control && Container.Manager != null)
                    Container.Manager.OnSelectionChanged(this);
            }
        }

        /// <summary>Keeps the selection on an open control when the selected one is closed.</summary>
        internal void OnClosed(DockControl control)
        {
            if (selected == control || selected == null)
                Select(Controls.Find(c => c.isOpen));
            else if (Container != null)
                Container.ShowSelected();
        }

        internal override void ShowSelected()
        {
            if (selected == null || !selected.isOpen)
                selected = Controls.Find(c => c.isOpen);
            foreach (DockControl control in Controls)
                control.Visible = control == selected;
        }

        internal override void Layout(Rectangle bounds)
        {
            int stripHeight = Container.StripHeight;
            strip = new Rectangle(bounds.Left, bounds.Top, bounds.Width, stripHeight);
            tabs.Clear();
            int x = strip.Left;
            foreach (DockControl control in Controls)
            {
                int width = control.isOpen ? TextRenderer.MeasureText(control.Text, Container.Font).Width + 16 : 0;
                tabs.Add(new Rectangle(x, strip.Top, width, stripHeight));
                x += width;
            }
            closeBox = selected != null && selected.AllowClose
                ? new Rectangle(strip.Right - CloseBoxSize - 4, strip.Top + (stripHeight - CloseBoxSize) / 2, CloseBoxSize, CloseBoxSize)
                : Rectangle.Empty;
            if (selected != null)
                selected.SetBounds(bounds.Left, bounds.Top + stripHeight, bounds.Width, bounds.Height - stripHeight);
        }

        internal override void Paint(Graphics graphics)
        {
            graphics.FillRectangle(SystemBrushes.ControlDark, strip);
            for (int i = 0; i < Controls.Count; i++)
            {
                if (!Controls[i].isOpen)
                    continue;
                Rectangle tab = tabs[i];
                graphics.FillRectangle(Controls[i] == selected ? SystemBrushes.Window : SystemBrushes.Control, tab.Left, tab.Top + 2, tab.Width - 1, tab.Height - 2);
                TextRenderer.DrawText(graphics, Controls[i].Text, Container.Font, tab, SystemColors.ControlText);
            }
            if (!closeBox.IsEmpty)
            {
                graphics.DrawLine(SystemPens.ControlText, closeBox.Left + 3, closeBox.Top + 3, closeBox.Right - 4, closeBox.Bottom - 4);
                graphics.DrawLine(SystemPens.ControlText, closeBox.Left + 3, closeBox.Bottom - 4, closeBox.Right - 4, closeBox.Top + 3);
            }
        }

        /// <summary>
        /// The close box closes the selected control; a tab brings its control to the front, and a
        /// right click on it asks the manager for the control's context menu where ShowOptions allows.
        /// </summary>
        internal override bool MouseDown(MouseEventArgs e)
        {
            if (!strip.Contains(e.Location))
                return false;
            if (closeBox.Contains(e.Location) && e.Button == MouseButtons.Left)
            {
                selected.Close();
                return true;
            }
            for (int i = 0; i < Controls.Count; i++)
            {
                DockControl control = Controls[i];
                if (!control.isOpen || !tabs[i].Contains(e.Location))
                    continue;
                control.Activate();
                if (e.Button == MouseButtons.Right && control.ShowOptions && Container.Manager != null)
                    Container.Manager.OnShowControlContextMenu(new ShowControlContextMenuEventArgs(control, new Point(e.X - control.Left, e.Y - control.Top)));
                break;
            }
            return true;
        }
    }
}
