/*
 * Builds a dark blue palette on top of ColorTheme. The base constructor runs first and fills every
 * key with White under the name Default. This constructor then renames the theme and overwrites
 * each key in turn through SetPropertyValue, which drops any key the base did not add.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SyteZa.Windows.Forms
{
	public class DarkBlueTheme : ColorTheme
	{
		public DarkBlueTheme()
		{
			m_themeName = "DarkBlue";
			SetPropertyValue(ControlColors.ButtonBackColor, Color.FromArgb(95, 95, 95));
			SetPropertyValue(ControlColors.ButtonForeColor, Color.FromArgb(225, 225, 225));
			SetPropertyValue(ControlColors.ButtonActiveBackColor, Color.FromArgb(163, 176, 195));
			SetPropertyValue(ControlColors.ButtonActiveForeColor, Color.Black);
			// Form and label backgrounds share one colour, so the labels that SetColor paints
			// blend into the form and tab pages behind them.
			SetPropertyValue(ControlColors.FormBackColor, Color.FromArgb(70, 89, 127));
			SetPropertyValue(ControlColors.LabelBackColor, Color.FromArgb(70, 89, 127));
			SetPropertyValue(ControlColors.LabelForeColor, Color.FromArgb(225, 225, 225));
			// SystemColors entries follow the user's Windows colour scheme instead of a fixed RGB
			// value.
			SetPropertyValue(ControlColors.ListViewBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.ListViewForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.PanelBackColor, Color.Black);
			SetPropertyValue(ControlColors.PanelForeColor, Color.Black);
			SetPropertyValue(ControlColors.ProgressBarBackColor, Color.White);
			SetPropertyValue(ControlColors.ProgressBarBarColor, Color.FromArgb(163, 176, 195));
			SetPropertyValue(ControlColors.PopupMenuBackColor, Color.FromArgb(224, 224, 224));
			SetPropertyValue(ControlColors.PopupMenuForeColor, Color.Black);
			SetPropertyValue(ControlColors.StatusBarBackColor, Color.FromArgb(85, 85, 85));
			SetPropertyValue(ControlColors.SeparatorColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.TextBoxBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.TextBoxForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.MessageWindowColor, Color.FromArgb(195, 195, 195));
			SetPropertyValue(ControlColors.NoneColor, Color.White);
		}

	}
}
