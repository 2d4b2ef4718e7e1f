/*
 * Wraps a raw window handle as an IWin32Window so it can serve as a dialog owner.
 */
using System;
using System.Windows.Forms;

namespace PlatformCore
{
	public class WindowWrapper : IWin32Window
	{
		public IntPtr _hwnd;
		public WindowWrapper() { }
		public WindowWrapper(IntPtr handle)
		{
			_hwnd = handle;
		}

		public IntPtr Handle
		{
			get { return _hwnd; }
		}
	}
}
