// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// A container shown in a place of a DockContainer. Open shows it (a control never placed is
    /// placed by its Manager first); Close raises Closing and, unless cancelled, closes it.
    /// </summary>
    public class DockControl : ContainerControl
    {
        internal bool isOpen;
        private SandDockManager manager;

        /// <summary>Raised by Close before the control is closed; Cancel keeps it open.</summary>
        public event DockControlClosingEventHandler Closing;

        /// <summary>Whether the strip shows a close box for this control.</summary>
        public bool AllowClose { get; set; } = true;

        /// <summary>Whether a right click on the control's tab raises the manager's ShowControlContextMenu.</summary>
        public bool ShowOptions { get; set; } = true;

        /// <summary>The sides the control may be docked at when its manager places it.</summary>
        public DockingRules DockingRules { get; set; } = new DockingRules();

        public Guid Guid { get; set; }

        /// <summary>Kept only: controls are never floated.</summary>
        public Size FloatingSize { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>The manager that places the control; by default the one of its container.</summary>
        public SandDockManager Manager
        {
            get
            {
                if (manager == null && LayoutSystem != null && LayoutSystem.Container != null)
                    return LayoutSystem.Container.Manager;
                return manager;
            }
            set { manager = value; }
        }

        internal ControlLayoutSystem LayoutSystem { get; set; }

        /// <summary>Shows the control in its place, in front of the others sharing it.</summary>
        public void Open()
        {
            if (LayoutSystem == null)
                Manager.Place(this);
            isOpen = true;
            LayoutSystem.Select(this);
        }

        /// <summary>Opens the control and gives it the focus.</summary>
        public void Activate()
        {
            Open();
            Focus();
        }

        public void Close()
        {
            if (!isOpen)
                return;
            DockControlClosingEventArgs e = new DockControlClosingEventArgs();
            Closing?.Invoke(this, e);
            if (e.Cancel)
                return;
            isOpen = false;
            OnClosed();
        }

        /// <summary>Hides the control and keeps its place, so that Open shows it there again.</summary>
        internal virtual void OnClosed()
        {
            LayoutSystem.OnClosed(this);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (LayoutSystem != null && LayoutSystem.Container != null)
                LayoutSystem.Container.PerformLayout();
        }
    }
}
