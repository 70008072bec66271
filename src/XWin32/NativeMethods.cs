/*
 * Declares the user32 calls used to signal a running instance. WM_SHOWME is registered by name, so
 * each process registering that string gets the same message id.
 */
using System.Runtime.InteropServices;

namespace DradaTo.XWin32 {
	class NativeMethods {
		public const int HWND_BROADCAST = 0xffff;

		public static readonly int WM_SHOWME =
			RegisterWindowMessage("WM_SHOWME"); // flag to run 'one' application

		[DllImport("user32")]
		public static extern bool PostMessage(System.IntPtr hwnd, int msg, System.IntPtr wparam,
			System.IntPtr lparam);

		[DllImport("user32")]
		public static extern int RegisterWindowMessage(string message);

	}


}
