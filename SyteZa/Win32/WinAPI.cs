using System;
using System.Runtime.InteropServices;

namespace SyteZa.Win32
{
	/// <summary>
	/// Callback of EnumWindows: returns 1 to go on to the next window, 0 to stop.
	/// </summary>
	public delegate int EnumWindowsProc(IntPtr hWnd, int lParam);

	/// <summary>
	/// Calls of the Windows CE system (coredll.dll, aygshell.dll).
	/// </summary>
	public static class WinAPI
	{
		private const string CoreDll = "coredll.dll";

		/// <summary>
		/// Opens or creates a named mutex. The last error is ERROR_ALREADY_EXISTS (183) when the name was
		/// already held, and initialOwner is then ignored.
		/// </summary>
		[DllImport(CoreDll, EntryPoint = "CreateMutexW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr CreateMutex(IntPtr mutexAttributes, bool initialOwner, string name);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool ReleaseMutex(IntPtr hMutex);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool EnumWindows(EnumWindowsProc callback, int lParam);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

		[DllImport(CoreDll, EntryPoint = "FindWindowW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

		/// <summary>
		/// Switches the shell parts (task bar, SIP button, Start icon) around a window: SHFS_* flags.
		/// </summary>
		[DllImport("aygshell.dll", SetLastError = true)]
		public static extern bool SHFullScreen(IntPtr hWnd, uint state);

		[DllImport(CoreDll)]
		public static extern void keybd_event(byte vk, byte scan, uint flags, uint extraInfo);

		[DllImport(CoreDll, SetLastError = true)]
		public static extern bool PostKeybdMessage(IntPtr hWnd, uint vk, uint keyStateFlags, uint count, uint[] shiftStates, uint[] chars);
	}
}
