/*
 * The DeviceImage control wires up its public events with lock-free add/remove accessors and
 * raises the channel-status and selection events. It also lets the user rotate, flip or reset the
 * drawn view and save it as an image. Each rotate or flip handler builds a matrix in the control's
 * pixel coordinates and passes it to ApplyTransform, which combines it into the shared
 * viewTransform field and requests a repaint. ResetTransform drops everything accumulated so far.
 * SaveImageClick turns the chosen pixel size into per-cell dimensions and renders a bitmap through
 * GetDeviceImageScreenshotBitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
	/**
	 * Class to draw a device on screen.
	 */
	public partial class DeviceImage : UserControl
	{
		/// <summary>
		/// Calls the subscribers synchronously, on the caller's thread; nothing happens when there
		/// are no subscribers or when args is null.
		/// </summary>
		protected void OnChannelsStatusChanged(DeviceImage.ChannelsStatusChangedEventArgs args)
		{
			if(this.channelsStatusChangedHandler != null && args !=  null)
			{
				this.channelsStatusChangedHandler(this, args);
			}
		}

		[Browsable(true), Description("Occurs when the tooltip is about to be showed."), Category("Action")]
		public event DeviceImage.ShowingToolTipEventHandler ShowingToolTip
		{
			// The loop reads the current delegate, builds the combined one, and stores it only if
			// the field still holds what was read. If another thread changed it in between,
			// CompareExchange returns the newer value and the loop retries with it, so a
			// concurrent subscription is not lost. Every accessor below uses this same pattern.
			add
			{
				DeviceImage.ShowingToolTipEventHandler showingToolTipEventHandler = this.showingToolTipHandler;
				DeviceImage.ShowingToolTipEventHandler arg;
				do
				{
					arg = showingToolTipEventHandler;
					DeviceImage.ShowingToolTipEventHandler value2 = (DeviceImage.ShowingToolTipEventHandler)Delegate.Combine(arg, value);
					showingToolTipEventHandler = Interlocked.CompareExchange<DeviceImage.ShowingToolTipEventHandler>(ref this.showingToolTipHandler, value2, arg);
				}
				while (showingToolTipEventHandler != arg);
			}
			// Same retry loop using Delegate.Remove; removing a handler that is not subscribed
			// leaves the list unchanged, and removing the last one sets the field to null.
			remove
			{
				DeviceImage.ShowingToolTipEventHandler showingToolTipEventHandler = this.showingToolTipHandler;
				DeviceImage.ShowingToolTipEventHandler arg;
				do
				{
					arg = showingToolTipEventHandler;
					DeviceImage.ShowingToolTipEventHandler value2 = (DeviceImage.ShowingToolTipEventHandler)Delegate.Remove(arg, value);
					showingToolTipEventHandler = Interlocked.CompareExchange<DeviceImage.ShowingToolTipEventHandler>(ref this.showingToolTipHandler, value2, arg);
				}
				while (showingToolTipEventHandler != arg);
			}
		}
		[Category("Action"), Description("Occurs when the status of one or more channels changes"), Browsable(true)]
		public event DeviceImage.ChannelsStatusChangedEventHandler ChannelsStatusChanged
		{
			add
			{
				DeviceImage.ChannelsStatusChangedEventHandler channelsStatusChangedEventHandler = this.channelsStatusChangedHandler;
				DeviceImage.ChannelsStatusChangedEventHandler arg;
				do
				{
					arg = channelsStatusChangedEventHandler;
					DeviceImage.ChannelsStatusChangedEventHandler value2 = (DeviceImage.ChannelsStatusChangedEventHandler)Delegate.Combine(arg, value);
					channelsStatusChangedEventHandler = Interlocked.CompareExchange<DeviceImage.ChannelsStatusChangedEventHandler>(ref this.channelsStatusChangedHandler, value2, arg);
				}
				while (channelsStatusChangedEventHandler != arg);
			}
			remove
			{
				DeviceImage.ChannelsStatusChangedEventHandler channelsStatusChangedEventHandler = this.channelsStatusChangedHandler;
				DeviceImage.ChannelsStatusChangedEventHandler arg;
				do
				{
					arg = channelsStatusChangedEventHandler;
					DeviceImage.ChannelsStatusChangedEventHandler value2 = (DeviceImage.ChannelsStatusChangedEventHandler)Delegate.Remove(arg, value);
					channelsStatusChangedEventHandler = Interlocked.CompareExchange<DeviceImage.ChannelsStatusChangedEventHandler>(ref this.channelsStatusChangedHandler, value2, arg);
				}
				while (channelsStatusChangedEventHandler != arg);
			}
		}
		/// <summary>
		/// The coordinates come from GetSelectedChannelCoords at the moment of raising, so handlers
		/// see the selection as it is now.
		/// </summary>
		private void RaiseSelectedChannelsChanged()
		{
            // selectionChanged is cleared before the handlers run, and even when nobody is subscribed.
            this.selectionChanged = false;
			if(this.selectedChannelsChangedHandler != null)
			{
				this.selectedChannelsChangedHandler(this, new DeviceImage.SelectedChannelsChangedEventArgs(this.GetSelectedChannelCoords()));
			}
		}
		[Description("Occurs when the selected channels change"), Category("Action"), Browsable(true)]
		public event DeviceImage.SelectedChannelsChangedEventHandler SelectedChannelsChanged
		{
			add
			{
				DeviceImage.SelectedChannelsChangedEventHandler selectedChannelsChangedEventHandler = this.selectedChannelsChangedHandler;
				DeviceImage.SelectedChannelsChangedEventHandler arg;
				do
				{
					arg = selectedChannelsChangedEventHandler;
					DeviceImage.SelectedChannelsChangedEventHandler value2 = (DeviceImage.SelectedChannelsChangedEventHandler)Delegate.Combine(arg, value);
					selectedChannelsChangedEventHandler = Interlocked.CompareExchange<DeviceImage.SelectedChannelsChangedEventHandler>(ref this.selectedChannelsChangedHandler, value2, arg);
				}
				while (selectedChannelsChangedEventHandler != arg);
			}
			remove
			{
				DeviceImage.SelectedChannelsChangedEventHandler selectedChannelsChangedEventHandler = this.selectedChannelsChangedHandler;
				DeviceImage.SelectedChannelsChangedEventHandler arg;
				do
				{
					arg = selectedChannelsChangedEventHandler;
					DeviceImage.SelectedChannelsChangedEventHandler value2 = (DeviceImage.SelectedChannelsChangedEventHandler)Delegate.Remove(arg, value);
					selectedChannelsChangedEventHandler = Interlocked.CompareExchange<DeviceImage.SelectedChannelsChangedEventHandler>(ref this.selectedChannelsChangedHandler, value2, arg);
				}
				while (selectedChannelsChangedEventHandler != arg);
			}
		}
		/// <summary>
		/// Uses the generic EventHandler form and carries no designer attributes, unlike the events
		/// above.
		/// </summary>
		public event EventHandler<DeviceImage.ClustersChangedEventArgs> ClustersChanged
		{
			add
			{
				EventHandler<DeviceImage.ClustersChangedEventArgs> eventHandler = this.clustersChangedHandler;
				EventHandler<DeviceImage.ClustersChangedEventArgs> arg;
				do
				{
					arg = eventHandler;
					EventHandler<DeviceImage.ClustersChangedEventArgs> value2 = (EventHandler<DeviceImage.ClustersChangedEventArgs>)Delegate.Combine(arg, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DeviceImage.ClustersChangedEventArgs>>(ref this.clustersChangedHandler, value2, arg);
				}
				while (eventHandler != arg);
			}
			remove
			{
				EventHandler<DeviceImage.ClustersChangedEventArgs> eventHandler = this.clustersChangedHandler;
				EventHandler<DeviceImage.ClustersChangedEventArgs> arg;
				do
				{
					arg = eventHandler;
					EventHandler<DeviceImage.ClustersChangedEventArgs> value2 = (EventHandler<DeviceImage.ClustersChangedEventArgs>)Delegate.Remove(arg, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DeviceImage.ClustersChangedEventArgs>>(ref this.clustersChangedHandler, value2, arg);
				}
				while (eventHandler != arg);
			}
		}
		public event EventHandler<DeviceImage.LoadingNewClustersEventArgs> LoadingNewClusters
		{
			add
			{
				EventHandler<DeviceImage.LoadingNewClustersEventArgs> eventHandler = this.loadingNewClustersHandler;
				EventHandler<DeviceImage.LoadingNewClustersEventArgs> arg;
				do
				{
					arg = eventHandler;
					EventHandler<DeviceImage.LoadingNewClustersEventArgs> value2 = (EventHandler<DeviceImage.LoadingNewClustersEventArgs>)Delegate.Combine(arg, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DeviceImage.LoadingNewClustersEventArgs>>(ref this.loadingNewClustersHandler, value2, arg);
				}
				while (eventHandler != arg);
			}
			remove
			{
				EventHandler<DeviceImage.LoadingNewClustersEventArgs> eventHandler = this.loadingNewClustersHandler;
				EventHandler<DeviceImage.LoadingNewClustersEventArgs> arg;
				do
				{
					arg = eventHandler;
					EventHandler<DeviceImage.LoadingNewClustersEventArgs> value2 = (EventHandler<DeviceImage.LoadingNewClustersEventArgs>)Delegate.Remove(arg, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DeviceImage.LoadingNewClustersEventArgs>>(ref this.loadingNewClustersHandler, value2, arg);
				}
				while (eventHandler != arg);
			}
		}
		/// <summary>
		/// Designer components are released only on an explicit dispose; the base call runs in both
		/// cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/**
		 * Apply a transformation matrix
		 *
		 * @param e transformation matrix
		 */
		private void ApplyTransform(Matrix e)
		{
			// The rotate and flip matrices below all have determinant 1 or -1, so the accumulated
			// view stays invertible and Invert does not fail for them.
			Matrix matrix = this.viewTransform.Clone();
			matrix.Invert();
			// e is rewritten as inverse view, then e, then view, and that product is prepended to
			// viewTransform. Starting from the identity, viewTransform simply becomes e after the
			// first call.
			e.Multiply(matrix, MatrixOrder.Prepend);
			e.Multiply(this.viewTransform, MatrixOrder.Append);
			this.viewTransform.Multiply(e);
			base.Invalidate();
		}

		private void RotateRight(object sender, System.EventArgs evt)
		{
			// A point (x, y) maps to (Width - y, x), a quarter turn clockwise on screen. With
			// Width 200, the corner (0, 0) lands at (200, 0). The offset uses the control's width
			// at the time of the click.
			Matrix matrix = new Matrix(0f, 1f, -1f, 0f, (float)Width, 0f);
			this.ApplyTransform(matrix);
		}


		private void RotateLeft(object sender, System.EventArgs evt)
		{
			// A point (x, y) maps to (y, Height - x), a quarter turn counterclockwise. With Height
			// 150, the corner (0, 0) lands at (0, 150).
			Matrix matrix = new Matrix(0f, -1f, 1f, 0f, 0f, (float)Height);
			this.ApplyTransform(matrix);
		}


		private void Rotate180(object sender, System.EventArgs evt)
		{
			// A point (x, y) maps to (Width - x, Height - y), so the opposite corners swap.
			Matrix matrix = new Matrix(-1f, 0f, 0f, -1f, (float)Width, (float)Height);
			this.ApplyTransform(matrix);
		}


		private void FlipHorizontal(object sender, System.EventArgs evt)
		{
			// A point (x, y) maps to (Width - x, y), mirroring across the vertical centre line.
			Matrix matrix = new Matrix(-1f, 0f, 0f, 1f, (float)Width, 0f);
			this.ApplyTransform(matrix);
		}


		private void FlipVertical(object sender, System.EventArgs evt)
		{
			// A point (x, y) maps to (x, Height - y), mirroring across the horizontal centre line.
			Matrix matrix = new Matrix(1f, 0f, 0f, -1f, 0f, (float)Height);
			this.ApplyTransform(matrix);
		}


		private void ResetTransform(object sender, System.EventArgs evt)
		{
			// A fresh identity matrix discards all earlier rotations and flips at once.
			this.viewTransform = new Matrix();
			base.Invalidate();
		}

		private void SaveImageClick(object sender, System.EventArgs evt)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg";
				saveFileDialog.Title = "Save Image";
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					string fileName = saveFileDialog.FileName;
					string text2 = (string)this.imageSaveSizeCombo.SelectedItem;
					// The combo item is read as "WxH" and divided by the column and row counts to
					// get the size of one cell. For example, "1920x1080" with 16 columns and 8
					// rows gives 120 and 135. Integer division drops any remainder. An item
					// without 'x' or with non-numeric parts throws, and so does a zero column or
					// row count.
					int num = int.Parse(text2.Substring(0, text2.IndexOf('x'))) / this.columnCount;
					int num2 = int.Parse(text2.Substring(text2.IndexOf('x') + 1, text2.Length - text2.IndexOf('x') - 1)) / this.rowCount;
					// FilterIndex is 1-based, so only the first filter entry gives PNG; any other
					// index gives JPEG.
					ImageFormat imageFormat = (saveFileDialog.FilterIndex == 1) ? ImageFormat.Png : ImageFormat.Jpeg;
					// The per-row height is passed before the per-column width, and the bitmap is
					// disposed right after it is written.
					using (Bitmap deviceImageScreenshotBitmap = this.GetDeviceImageScreenshotBitmap(num2, num, false))
					{
						deviceImageScreenshotBitmap.Save(fileName, imageFormat);
					}
				}
			}
		}
	}
}
