/*
 * Wraps a raw window handle so it can be passed wherever WinForms expects an IWin32Window owner.
 */
using System;
using System.Windows.Forms;

namespace CybeNix.GUI
{
	public class WindowHandle : IWin32Window
	{
		private IntPtr handle;
		public WindowHandle(IntPtr handle)
		{
			this.handle = handle;
		}
		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}
	}
}
