/*
 * Extends the WinForms SplitContainer with two small buttons drawn on the splitter that collapse
 * one panel or bring back the previous split. ComputeDrawingRects places the two hit rectangles
 * from Panel1's size, and it is rerun on every splitter move and resize so that painting and
 * hit-testing agree. Mouse moves set hover flags that OnPaint uses to highlight a button. A click
 * inside a button sets mousePressed, and the mouse-up that follows applies the collapse or
 * restore. prevSpDist carries the last uncollapsed splitter distance between the splitter-moved
 * handler and both buttons.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using CybeNix.GUI.Forms;
using CybeNix.Common;
using CybeNix.GUI.Properties;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    public class SplitContainerBrw : SplitContainer
    {
        /// <summary>
        /// Set by OnMouseMove while the pointer is inside rectP1 (hoverOnP2 likewise for rectP2).
        /// OnPaint reads them to fill that button light gray and draw its arrow black. Both are
        /// cleared on every move and on mouse leave.
        /// </summary>
        private bool hoverOnP1 = false;
        private bool hoverOnP2 = false;
        /// <summary>
        /// Set by OnMouseClick when a click lands inside either button; OnMouseUp acts on a button
        /// only while this is true. It stays true until a later click lands outside both buttons.
        /// </summary>
        private bool mousePressed = false;

        /// <summary>
        /// Last splitter distance seen while neither panel was collapsed, saved on a splitter move
        /// and when a button collapses a panel; used by both buttons to restore.
        /// </summary>
        private int prevSpDist;

        /// <summary>
        /// Hit and paint rectangles of the two buttons, in container client coordinates. rectP1
        /// collapses Panel1 or restores from a collapsed Panel2, and rectP2 does the reverse.
        /// </summary>
        private Rectangle rectP1;
        private Rectangle rectP2;

        public new int SplitterWidth
        {
            get { return base.SplitterWidth; }
            // The setter ignores the assigned value and always applies 6. That width matches the
            // 7-pixel button depth, which starts one pixel inside Panel1.
            set { base.SplitterWidth = 6; }
        }

        Color arrowColor = Color.FromArgb(100, 100, 100);
        /// <summary>
        /// Button depth across the splitter (rectH) and length along it (rectW), in pixels.
        /// </summary>
        int rectH = 7;
        int rectW = 14;
        /// <summary>
        /// Arrow shapes in local pixel coordinates; before filling one, OnPaint translates the
        /// Graphics origin next to its button.
        /// </summary>
        PointF[] up_left   = { new PointF(0,0), new PointF(3,3), new PointF(0,6) };
        PointF[] up_right  = { new PointF(0,3), new PointF(3,0), new PointF(3,6) };
        PointF[] dn_left   = { new PointF(0,3), new PointF(3,0), new Point   (4,0), new PointF(6,3) };
        PointF[] left_logo = { new PointF(0,0), new PointF(6,0), new PointF(3,3) };

        IContainer components;

        public SplitContainerBrw()
        {
            InitializeComponent();

            base.SplitterWidth = 6;

            BorderStyle = BorderStyle.FixedSingle;
            // Zero minimum sizes allow the splitter distances that the buttons set: 1, and the far
            // edge.
            Panel1MinSize = 0;
            Panel2MinSize = 0;
            ComputeDrawingRects();

            SplitterMoved += new SplitterEventHandler(OnSplitterMoved);
        }
        /// <summary>
        /// Centres the two buttons on the splitter. rectP1 sits just before the midpoint of
        /// Panel1's long side and rectP2 just after it, each starting one pixel inside Panel1. For
        /// a vertical split with Panel1 at 200×300, rectP1 is (199,136,7,14) and rectP2 is
        /// (199,150,7,14). In the horizontal case each is 15 wide, so they share the column at
        /// Panel1.Width/2; the mouse handlers test rectP1 first, so that column counts as rectP1.
        /// </summary>
        void ComputeDrawingRects()
        {
            if (base.Orientation == Orientation.Vertical)
            {
                rectP1 = new Rectangle(
                    Panel1.Width - 1, 
                    Panel1.Height / 2 - rectW, 
                    rectH, 
                    rectW);

                rectP2 = new Rectangle(
                    Panel1.Width - 1, 
                    Panel1.Height / 2, 
                    rectH, 
                    rectW);
            }
            else
            {
                rectP1 = new Rectangle(
                    Panel1.Width / 2 - rectW, 
                    Panel1.Height - 1, 
                    rectW + 1, 
                    rectH);

                rectP2 = new Rectangle(
                    Panel1.Width / 2, 
                    Panel1.Height - 1, 
                    rectW + 1, 
                    rectH);
            }
        }
        void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            // Recomputed first so the buttons follow the splitter even when the distance is not
            // saved.
            this.ComputeDrawingRects();
            if (base.Orientation == Orientation.Vertical)
            {
                // Only distances with neither panel collapsed are remembered. With Width 500 and
                // SplitterWidth 6, distances 2 through 492 are stored; 1 or less and 493 or more
                // are the collapsed positions the buttons produce.
                if (base.SplitterDistance <= 1 || base.SplitterDistance >= base.Width - base.SplitterWidth - 1)
                    return;
                this.prevSpDist = base.SplitterDistance;
            }
            else
            {
                if (base.SplitterDistance <= 1 || base.SplitterDistance >= base.Height - base.SplitterWidth - 1)
                    return;
                this.prevSpDist = base.SplitterDistance;
            }
        }
        /// <summary>
        /// Clears both hover flags, then shows the split cursor over the splitter and the default
        /// arrow over a button. It repaints only when the pointer is on a button; Invalidate(false)
        /// leaves child controls unpainted.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.hoverOnP1 = false;
            this.hoverOnP2 = false;
            if (base.Orientation == Orientation.Vertical)
            {
                Cursor.Current = Cursors.VSplit;
                if (this.rectP1.Contains(e.Location))
                {
                    this.hoverOnP1 = true;
                    Cursor.Current = Cursors.Default;
                    this.Invalidate(false);
                }
                else if (this.rectP2.Contains(e.Location))
                {
                    this.hoverOnP2 = true;
                    Cursor.Current = Cursors.Default;
                    this.Invalidate(false);
                }
            }
            else
            {
                Cursor.Current = Cursors.HSplit;
                if (this.rectP1.Contains(e.Location))
                {
                    this.hoverOnP1 = true;
                    Cursor.Current = Cursors.Default;
                    this.Invalidate(false);
                }
                else if (this.rectP2.Contains(e.Location))
                {
                    this.hoverOnP2 = true;
                    Cursor.Current = Cursors.Default;
                    this.Invalidate(false);
                }
            }
            base.OnMouseMove(e);
        }
        /// <summary>
        /// Clearing the flags and repainting removes any highlight once the pointer leaves the
        /// control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            this.hoverOnP1 = false;
            this.hoverOnP2 = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// WinForms raises MouseClick before MouseUp for the same press, so this flag is already
        /// set when OnMouseUp decides whether a button was hit. Clicks on a button are not passed
        /// to the base class.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (this.rectP1.Contains(e.Location) || this.rectP2.Contains(e.Location))
                this.mousePressed = true;
            else
            {
                this.mousePressed = false;
                base.OnMouseClick(e);
            }
        }
        /// <summary>
        /// Button 1 restores prevSpDist when Panel2 is collapsed; otherwise it saves the current
        /// distance and collapses Panel1 to distance 1. Button 2 restores when Panel1 is collapsed;
        /// otherwise it saves the distance and moves the splitter to the far limit. Example: with
        /// Width 500 and distance 200, button 2 saves 200 and sets 493, and then button 1 sees 493
        /// ≥ 493 and restores 200. A button already at its own collapsed end does nothing. Only
        /// mouse-ups that act on neither button reach the base class.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            var isSelectedP1 = this.rectP1.Contains(e.Location);
            var wasMousePressed = this.mousePressed;
            if (isSelectedP1 && wasMousePressed)
            {
                if (base.Orientation == Orientation.Vertical)
                {
                    if (base.SplitterDistance >= base.Width - base.SplitterWidth - 1)
                        base.SplitterDistance = prevSpDist;
                    else if (base.SplitterDistance > 1)
                    {
                        // Saved before collapsing so the opposite button can restore it.
                        prevSpDist = base.SplitterDistance;
                        base.SplitterDistance = 1;
                    }
                }
                else
                {
                    if (base.SplitterDistance >= base.Height - base.SplitterWidth - 1)
                        base.SplitterDistance = prevSpDist;
                    else if (base.SplitterDistance > 1)
                    {
                        prevSpDist = base.SplitterDistance;
                        base.SplitterDistance = 1;
                    }
                }
            }
            else if (this.rectP2.Contains(e.Location) && wasMousePressed)
            {
                if (base.Orientation == Orientation.Vertical)
                {
                    if (base.SplitterDistance <= 1)
                        base.SplitterDistance = prevSpDist;
                    else if (base.SplitterDistance < base.Width - base.SplitterWidth - 1)
                    {
                        prevSpDist = base.SplitterDistance;
                        base.SplitterDistance = base.Width - base.SplitterWidth - 1;
                    }
                }
                else
                {
                    if (base.SplitterDistance <= 1)
                        base.SplitterDistance = prevSpDist;
                    else if (base.SplitterDistance < base.Height - base.SplitterWidth - 1)
                    {
                        prevSpDist = base.SplitterDistance;
                        base.SplitterDistance = base.Height - base.SplitterWidth - 1;
                    }
                }
            }
            else
            {
                base.OnMouseUp(e);
            }
        }
        /// <summary>
        /// Panel1's size changes with the control, so the button rectangles are recomputed before
        /// base handling.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            ComputeDrawingRects();
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// Draws each button as an outlined rectangle, filled light gray while hovered. It then
        /// moves the Graphics origin next to the button with a translation matrix and fills the
        /// arrow black when hovered, gray otherwise. Drawing goes through a Graphics from
        /// CreateGraphics, which is disposed at the end. ResetTransform between the buttons keeps
        /// the second rectangle in untranslated coordinates.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = this.CreateGraphics();
            if (this.Orientation == Orientation.Vertical)
            {
                Color colAux = hoverOnP1 ? Color.Black : arrowColor;
                if (hoverOnP1)
                    using (SolidBrush b = new SolidBrush(Color.LightGray)) g.FillRectangle(b, rectP1);
                using (Pen p = new Pen(arrowColor)) g.DrawRectangle(p, rectP1);

                Matrix m = new Matrix();
                m.Translate(Panel1.Width + (rectH / 2) - 2, (Panel1.Height / 2) - (rectW / 2) - 3);
                g.Transform = m;
                // Assigning Transform copies the matrix into the Graphics, so the Matrix can be
                // disposed at once.
                m.Dispose();
                using (SolidBrush b = new SolidBrush(colAux)) g.FillPolygon(b, up_right);

                colAux = hoverOnP2 ? Color.Black : arrowColor;
                g.ResetTransform();
                if (hoverOnP2)
                    using (SolidBrush b = new SolidBrush(Color.LightGray)) g.FillRectangle(b, rectP2);
                using (Pen p = new Pen(arrowColor)) g.DrawRectangle(p, rectP2);

                m = new Matrix();
                m.Translate(Panel1.Width + (rectH / 2) - 1, (Panel1.Height / 2) + (rectW / 2) - 3);
                g.Transform = m;
                m.Dispose();
                using (SolidBrush b = new SolidBrush(colAux)) g.FillPolygon(b, up_left);
            }
            else
            {
                if (hoverOnP1)
                    using (SolidBrush b = new SolidBrush(Color.LightGray)) g.FillRectangle(b, rectP1);
                using (Pen p = new Pen(arrowColor)) g.DrawRectangle(p, rectP1);

                Matrix m = new Matrix();
                m.Translate((Panel1.Width / 2) - (rectW / 2) - 3, Panel1.Height + 1);
                g.Transform = m;
                m.Dispose();
                if (hoverOnP1)
                    using (SolidBrush b = new SolidBrush(Color.Black)) g.FillPolygon(b, dn_left);
                else
                    using (SolidBrush b = new SolidBrush(arrowColor)) g.FillPolygon(b, dn_left);
                
                g.ResetTransform();
                if (hoverOnP2)
                    using (SolidBrush b = new SolidBrush(Color.LightGray)) g.FillRectangle(b, rectP2);
                using (Pen p = new Pen(arrowColor)) g.DrawRectangle(p, rectP2);

                m = new Matrix();
                m.Translate((Panel1.Width / 2) + (rectW / 2) - 1, Panel1.Height + 1);
                g.Transform = m;
                m.Dispose();
                if (hoverOnP2)
                    using (SolidBrush b = new SolidBrush(Color.Black)) g.FillPolygon(b, left_logo);
                else
                    using (SolidBrush b = new SolidBrush(arrowColor)) g.FillPolygon(b, left_logo);
            }
            g.Dispose();
            base.OnPaint(e);
        }
        /// <summary>
        /// Releases the component container created in InitializeComponent when disposing from
        /// code.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the component container released in Dispose and sets font-based autoscaling.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
