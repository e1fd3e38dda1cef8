/*
 * Panel that draws a colored border over its normal painting; setting BorderColor repaints it.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace FwUpgrade
{
    public class PanelMod : System.Windows.Forms.Panel
    {
        
        #region Manual Fields
        private System.Drawing.Color colorBorder = Color.Transparent;

        #endregion

        #region Manual Methods
        public PanelMod()
        {
            // Makes the control paint itself rather than leaving it to the system.
            this.SetStyle(ControlStyles.UserPaint, true);
        }
        #endregion

        #region Manual Protected Overriden Methods
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // A 2-pixel pen centered on the client edges; with the default Transparent color
            // nothing shows.
            e.Graphics.DrawRectangle(new Pen(new SolidBrush(colorBorder), 2), this.ClientRectangle);
        }
        #endregion

        #region Manual Public Properties
        [Category("Appearance"), Browsable(true), Description("The color of the border")]
        public System.Drawing.Color BorderColor
        {
            get { return colorBorder; }
            set
            {
                colorBorder = value;
                // Invalidate forces a repaint so the new color shows at once.
                this.Invalidate();
            }
        }
        #endregion
    }


}
