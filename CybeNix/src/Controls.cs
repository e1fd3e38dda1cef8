/*
 * Owner-draws a combo box whose items can show a picture from a shared ImageList ahead of their
 * text. Items are expected to be ComboItem objects, which hold a caption and an image index, where
 * -1 means no picture. When an entry cannot be drawn that way, for example when it is not a
 * ComboItem, the drawing falls back to plain text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class ImageComboBox : ComboBox
{
	private ImageList imglst;
	[Browsable(false)]
	public ImageList Images {get{return imglst;} set{imglst = value;}}

	public ImageComboBox()
	{
		imglst = new ImageList();
		// OwnerDrawVariable makes the control call OnDrawItem for every entry.
		this.DrawMode = DrawMode.OwnerDrawVariable;
		this.DropDownStyle = ComboBoxStyle.DropDownList;
	}

	protected override void OnDrawItem(DrawItemEventArgs ea)
	{
		Rectangle rc;
		ComboItem item;

		ea.DrawBackground ();
		ea.DrawFocusRectangle ();

		rc = ea.Bounds;

		try
		{

			Size sz;
			sz = imglst.ImageSize;

			// The cast throws for entries that are not ComboItem, and so does Index -1; both cases
			// go to the catch block.
			item = (ComboItem)this.Items[ea.Index];
			if(item.ImageIndex != -1)
			{
				imglst.Draw(ea.Graphics, rc.Left, rc.Top, item.ImageIndex);
				// The text starts after the image width, so with 16x16 images it is drawn at Left
				// + 16.
				ea.Graphics.DrawString (item.Text, ea.Font, new SolidBrush (ea.ForeColor), rc.Left + sz.Width, rc.Top);
			}
			else
			{
				ea.Graphics.DrawString (item.Text, ea.Font, new SolidBrush (ea.ForeColor), rc.Left, rc.Top);
			}
		}
		catch
		{
			// Index -1 means there is no entry to draw, so the control's own Text is drawn
			// instead.
			if(ea.Index != -1)
				ea.Graphics.DrawString (this.Items[ea.Index].ToString(), ea.Font, new SolidBrush (ea.ForeColor), rc.Left, rc.Top);
			else
				ea.Graphics.DrawString (this.Text, ea.Font, new SolidBrush (ea.ForeColor), rc.Left, rc.Top);
		}
		base.OnDrawItem (ea);
	}
	
}

internal class ComboItem
{
	private string title;
	private int imgindex;

	public string Text {get{return title;} set{title = value;}}
	public int ImageIndex {get{return imgindex;} set{imgindex=value;}}
	public ComboItem():this(""){}
	/// <summary>
	/// -1 is the value OnDrawItem checks to draw text only.
	/// </summary>
	public ComboItem(string title):this(title, -1){}
	public ComboItem(string title, int imageindex){this.title = title;imgindex = imageindex;}

	public override string ToString()
	{
		return title;
	}
}
