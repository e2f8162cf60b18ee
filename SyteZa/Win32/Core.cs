using System;
using System.Windows.Forms;

namespace SyteZa.Win32
{
	/// <summary>
	/// Types keys into the window that has the focus, as the device keyboard would.
	/// </summary>
	public static class Core
	{
		private const uint KeyEventFKeyUp = 0x0002;
		private const uint KeyStateDownFlag = 0x0080;
		private const uint KeyStatePrevDownFlag = 0x0040;
		private const uint KeyShiftNoCharacterFlag = 0x10000;
		/// <summary>
		/// The window handle that stands for the foreground window.
		/// </summary>
		private static readonly IntPtr ForegroundWindow = new IntPtr(-1);

		/// <summary>
		/// Sends each character of text as a key press and release.
		/// </summary>
		public static void SendKeyboardString(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (Environment.OSVersion.Platform != PlatformID.WinCE)
			{
				// No CE input queue here: the text goes into the focused text box of this program.
				TextBoxBase box = FocusedTextBox();
				if (box != null)
					box.SelectedText = text;
				return;
			}

			uint[] chars = new uint[text.Length];
			uint[] down = new uint[text.Length];
			uint[] up = new uint[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				chars[i] = text[i];
				down[i] = KeyStateDownFlag;
				up[i] = KeyStatePrevDownFlag | KeyShiftNoCharacterFlag;
			}

			WinAPI.PostKeybdMessage(ForegroundWindow, 0, KeyStateDownFlag, (uint)text.Length, down, chars);
			WinAPI.PostKeybdMessage(ForegroundWindow, 0, KeyStatePrevDownFlag | KeyShiftNoCharacterFlag, (uint)text.Length, up, chars);
		}

		/// <summary>
		/// Presses and releases the key with the virtual key code vk (see VK).
		/// </summary>
		public static void SendKeyboardKey(byte vk)
		{
			if (Environment.OSVersion.Platform != PlatformID.WinCE)
			{
				TextBoxBase box = FocusedTextBox();
				if (box != null && vk == (byte)VK.BACK && box.SelectionLength == 0 && box.SelectionStart > 0)
					box.Select(box.SelectionStart - 1, 1);
				if (box != null && vk == (byte)VK.BACK)
					box.SelectedText = "";
				return;
			}
			WinAPI.keybd_event(vk, 0, 0, 0);
			WinAPI.keybd_event(vk, 0, KeyEventFKeyUp, 0);
		}

		private static TextBoxBase FocusedTextBox()
		{
			foreach (Form form in Application.OpenForms)
			{
				Control control = form;
				while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
					control = ((ContainerControl)control).ActiveControl;
				if (control is TextBoxBase && control.Focused)
					return (TextBoxBase)control;
			}
			return null;
		}
	}
}
