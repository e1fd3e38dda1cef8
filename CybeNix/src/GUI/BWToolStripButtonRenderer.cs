/*
 * Tool strip renderer that paints checked toggle buttons (CheckOnClick) with a silver fill and a
 * sky blue outline, leaving every other item to the professional renderer's default background
 * drawing.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CybeNix.GUI
{
	/// <summary>
	/// Toolstrip button renderer to show a selected checkbox button in a more
	/// recognizable way
	/// </summary>
	public class BWToolStripButtonRenderer : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// Overridden to draw selected checkbox buttons in a recognizable way
		/// </summary>
		/// <param name="e">tool strip render event arguments</param>
		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			// For a checkbox based tool strip button
			ToolStripButton btn = e.Item as ToolStripButton;
			// Unchecked toggle buttons and all other items fall through to the base drawing.
			if(btn != null && btn.CheckOnClick)
			{
				// If checked
				if (btn.Checked)
				{
					// Fill the button rectangle with silver
					Rectangle r = new Rectangle(Point.Empty, new Size(e.Item.Size.Width - 1, e.Item.Size.Height - 1));
					// The size is reduced by one because DrawRectangle covers the right and bottom
					// edge pixels; a full-size rectangle would draw past the item.
					e.Graphics.FillRectangle(Brushes.Silver, r);

					// Borders remain sky blue
					e.Graphics.DrawRectangle(Pens.DeepSkyBlue, r);
					// Returning here skips the base background drawing for checked toggle buttons.
					return;
				}
			}

			// Otherwise draw the button normal way
			base.OnRenderButtonBackground(e);
		}
	}
}
