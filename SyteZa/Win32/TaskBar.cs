using System;

namespace SyteZa.Win32
{
	/// <summary>
	/// Shows and hides the Windows CE task bar (the shell window of class "HHTaskBar").
	/// Nothing happens where there is no such window.
	/// </summary>
	public static class TaskBar
	{
		private const string TaskBarClass = "HHTaskBar";
		private const int SwHide = 0;
		private const int SwShowNormal = 1;

		public static void Show()
		{
			SetVisible(SwShowNormal);
		}

		public static void Hide()
		{
			SetVisible(SwHide);
		}

		private static void SetVisible(int cmdShow)
		{
			IntPtr hWnd = WinAPI.FindWindow(TaskBarClass, null);
			if (hWnd != IntPtr.Zero)
				WinAPI.ShowWindow(hWnd, cmdShow);
		}
	}
}
