/*
 * Wraps user32 ShowWindow, with 3 as the Win32 command to show a window maximized.
 */
using System.Runtime.InteropServices;


namespace DradaTo.XWin32 {
	class XWin {
		public const int SW_SHOWMAXIMIZED = 3;

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);
	}

}
