/*
 * Builds a light blue palette over ColorTheme's all-White seed, with blue buttons and white text
 * on light grey forms. The base constructor must have added each key beforehand, because
 * SetPropertyValue only updates entries that already exist.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SyteZa.Windows.Forms
{
	public class LightBlueTheme : ColorTheme
	{
		public LightBlueTheme()
		{
			m_themeName = "LightBlue";
			SetPropertyValue(ControlColors.ButtonBackColor, Color.FromArgb(127, 149, 235));
			SetPropertyValue(ControlColors.ButtonForeColor, Color.White);
			SetPropertyValue(ControlColors.ButtonActiveBackColor, Color.FromArgb(63, 63, 63));
			SetPropertyValue(ControlColors.ButtonActiveForeColor, Color.FromArgb(255, 255, 255));
			// In SetColor, FormBackColor also fills TabControl pages and KeyBoard backgrounds.
			// LabelBackColor is set to match so that labels and checkboxes sit flush on it.
			SetPropertyValue(ControlColors.FormBackColor, Color.FromArgb(200, 200, 200));
			SetPropertyValue(ControlColors.LabelBackColor, Color.FromArgb(200, 200, 200));
			SetPropertyValue(ControlColors.LabelForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.ListViewBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.ListViewForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.PanelBackColor, Color.Black);
			SetPropertyValue(ControlColors.PanelForeColor, Color.Black);
			SetPropertyValue(ControlColors.ProgressBarBackColor, Color.White);
			// The bar colour reuses the grey blue that DarkBlueTheme uses, not this theme's button
			// blue.
			SetPropertyValue(ControlColors.ProgressBarBarColor, Color.FromArgb(163, 176, 195));
			SetPropertyValue(ControlColors.PopupMenuBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.PopupMenuForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.StatusBarBackColor, Color.FromArgb(154, 154, 154));
			SetPropertyValue(ControlColors.SeparatorColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.TextBoxBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.TextBoxForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.MessageWindowColor, Color.FromArgb(195, 195, 195));
			SetPropertyValue(ControlColors.NoneColor, Color.White);
		}

	}
}
