// Stand-in for the TD.SandDock docking library (not served by any registry): only the members CybeNix calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    /// <summary>
    /// Docked at a side of its parent, shows the places of its layout system, each with a strip
    /// of tabs over the selected control. It hides while nothing in it is open; one that fills its
    /// parent (the documents' area) always shows.
    /// </summary>
    public class DockContainer : Control
    {
        private SplitLayoutSystem layoutSystem;

        public DockContainer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public SandDockManager Manager { get; set; }

        public SplitLayoutSystem LayoutSystem
        {
            get { return layoutSystem; }
            set
            {
                layoutSystem = value;
                layoutSystem.Attach(this);
                ShowSelected();
            }
        }

        /// <summary>
        /// The size across the side docked at, less the gap kept on the inner edge; bounded by the
        /// manager's Minimum/MaximumDockContainerSize.
        /// </summary>
        public int ContentSize
        {
            get { return (AcrossTop ? Height : Width) - SplitLayoutSystem.Gap; }
            set
            {
                if (Manager != null)
                    value = Math.Max(Manager.MinimumDockContainerSize, Math.Min(Manager.MaximumDockContainerSize, value));
                if (AcrossTop)
                    Height = value + SplitLayoutSystem.Gap;
                else
                    Width = value + SplitLayoutSystem.Gap;
            }
        }

        internal int StripHeight
        {
            get { return Font.Height + 8; }
        }

        private bool AcrossTop
        {
            get { return Dock == DockStyle.Top || Dock == DockStyle.Bottom; }
        }

        internal void ShowSelected()
        {
            layoutSystem.ShowSelected();
            if (Dock != DockStyle.Fill)
                Visible = layoutSystem.HasOpenControls;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (layoutSystem == null)
                return;
            Rectangle bounds = ClientRectangle;
            int gap = SplitLayoutSystem.Gap;
            switch (Dock)
            {
                case DockStyle.Left:
                    bounds.Width -= gap;
                    break;
                case DockStyle.Right:
                    bounds.X += gap;
                    bounds.Width -= gap;
                    break;
                case DockStyle.Top:
                    bounds.Height -= gap;
                    break;
                case DockStyle.Bottom:
                    bounds.Y += gap;
                    bounds.Height -= gap;
                    break;
            }
            layoutSystem.Layout(bounds);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (layoutSystem != null)
                layoutSystem.Paint(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (layoutSystem != null)
                layoutSystem.MouseDown(e);
        }
    }
}
