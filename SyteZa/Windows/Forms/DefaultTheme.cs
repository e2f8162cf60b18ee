/*
 * Builds the default palette, which leans on SystemColors so themed controls look like stock
 * Windows controls. The ColorTheme base constructor first seeds every key with White, and each
 * call here replaces one of those entries. A key missing from that seed would be silently ignored.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
	public class DefaultTheme : ColorTheme
	{
		public DefaultTheme()
		{
			// This is the same name the base constructor already assigns, so the line only
			// restates it.
			m_themeName = "Default";
			SetPropertyValue(ControlColors.ButtonBackColor, SystemColors.Control);
			SetPropertyValue(ControlColors.ButtonForeColor, SystemColors.ControlText);
			// The active-button colours invert the usual scheme, with a black background and white
			// text. SetColor does not apply them, so callers read them through GetControlColor.
			SetPropertyValue(ControlColors.ButtonActiveBackColor, Color.FromArgb(0, 0, 0));
			SetPropertyValue(ControlColors.ButtonActiveForeColor, Color.FromArgb(255, 255, 255));
			SetPropertyValue(ControlColors.FormBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.LabelBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.LabelForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.ListViewBackColor, Color.White);
			SetPropertyValue(ControlColors.ListViewForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.PanelBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.PanelForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.ProgressBarBackColor, Color.LightBlue);
			SetPropertyValue(ControlColors.ProgressBarBarColor, Color.Blue);
			SetPropertyValue(ControlColors.PopupMenuBackColor, Color.White);
			SetPropertyValue(ControlColors.PopupMenuForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.StatusBarBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.SeparatorColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.TextBoxBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.TextBoxForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.MessageWindowColor, Color.White);
			SetPropertyValue(ControlColors.NoneColor, Color.White);
		}

	}
}
