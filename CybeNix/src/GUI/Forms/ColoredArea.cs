using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// A plain area filled with its BackColor, used as a line or a block to mark parts of a form.
    /// </summary>
    public class ColoredArea : Control
    {
        public ColoredArea()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            base.OnPaint(e);
        }
    }
}
