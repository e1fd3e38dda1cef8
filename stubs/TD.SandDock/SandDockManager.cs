// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// Places the controls opened through it in its DockSystemContainer (or else its OwnerForm):
    /// tool windows in a DockContainer at the first side their DockingRules allow, stacked with the
    /// others there; documents as tabs in one DockContainer that fills the rest.
    /// </summary>
    public class SandDockManager : Component
    {
        private DockContainer documentContainer;
        private ControlLayoutSystem documents;

        /// <summary>Raised on a right click on the tab of a control whose ShowOptions is set.</summary>
        public event ShowControlContextMenuEventHandler ShowControlContextMenu;

        /// <summary>Raised when another document comes to the front, or the last one closes.</summary>
        public event EventHandler ActiveTabbedDocumentChanged;

        public Control DockSystemContainer { get; set; }

        public Form OwnerForm { get; set; }

        public int MinimumDockContainerSize { get; set; }

        public int MaximumDockContainerSize { get; set; } = int.MaxValue - SplitLayoutSystem.Gap;

        /// <summary>The document in front, or null when none is open.</summary>
        public UserTabbedDocument ActiveTabbedDocument
        {
            get { return documents == null ? null : documents.SelectedControl as UserTabbedDocument; }
        }

        internal void OnShowControlContextMenu(ShowControlContextMenuEventArgs e)
        {
            ShowControlContextMenu?.Invoke(this, e);
        }

        internal void OnSelectionChanged(ControlLayoutSystem layoutSystem)
        {
            if (layoutSystem == documents)
                ActiveTabbedDocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Gives a control opened for the first time its place.</summary>
        internal void Place(DockControl control)
        {
            Control host = DockSystemContainer ?? OwnerForm;
            if (control is UserTabbedDocument)
            {
                if (documentContainer == null)
                {
                    documents = new ControlLayoutSystem(new SizeF(250F, 400F), new DockControl[0], null);
                    documentContainer = new DockContainer { Dock = DockStyle.Fill, Manager = this };
                    documentContainer.LayoutSystem = new SplitLayoutSystem(new SizeF(250F, 400F), Orientation.Horizontal, new LayoutSystemBase[] { documents });
                    host.Controls.Add(documentContainer);
                    documentContainer.BringToFront();
                }
                documents.Add(control);
                return;
            }

            DockingRules rules = control.DockingRules;
            DockStyle side = rules.AllowDockLeft ? DockStyle.Left : rules.AllowDockRight ? DockStyle.Right : rules.AllowDockTop ? DockStyle.Top : DockStyle.Bottom;
            bool acrossTop = side == DockStyle.Top || side == DockStyle.Bottom;
            DockContainer container = null;
            foreach (Control child in host.Controls)
            {
                if (child is DockContainer && ((DockContainer)child).Manager == this && child.Dock == side)
                    container = (DockContainer)child;
            }
            if (container == null)
            {
                container = new DockContainer { Dock = side, Manager = this };
                container.ContentSize = acrossTop ? control.Height + container.StripHeight : control.Width;
                container.LayoutSystem = new SplitLayoutSystem(new SizeF(250F, 400F), acrossTop ? Orientation.Vertical : Orientation.Horizontal, new LayoutSystemBase[0]);
                // Docked inside what the host holds already, and outside the documents.
                host.Controls.Add(container);
                host.Controls.SetChildIndex(container, 0);
                if (documentContainer != null)
                    documentContainer.BringToFront();
            }
            ControlLayoutSystem layoutSystem = new ControlLayoutSystem(control.Size, new DockControl[0], null);
            container.LayoutSystem.LayoutSystems.Add(layoutSystem);
            layoutSystem.Attach(container);
            layoutSystem.Add(control);
        }
    }
}
