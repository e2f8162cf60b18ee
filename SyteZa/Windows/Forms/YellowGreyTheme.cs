/*
 * Builds an orange and grey palette over ColorTheme's all-White seed, pairing dark grey buttons
 * with an orange form background. The keys are overwritten one by one after the base constructor
 * has run, and each key the base added is replaced here.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SyteZa.Windows.Forms
{
	public class YellowGreyTheme : ColorTheme
	{
		public YellowGreyTheme()
		{
			m_themeName = "YellowGrey";
			SetPropertyValue(ControlColors.ButtonBackColor, Color.FromArgb(83, 83, 83));
			SetPropertyValue(ControlColors.ButtonForeColor, Color.FromArgb(225, 225, 225));
			SetPropertyValue(ControlColors.ButtonActiveBackColor, Color.FromArgb(163, 163, 163));
			SetPropertyValue(ControlColors.ButtonActiveForeColor, Color.Black);
			// This colour is shared by forms, tab pages and the on-screen KeyBoard, and through
			// LabelBackColor by labels. Changing one without the other makes labels stand out as
			// boxes.
			SetPropertyValue(ControlColors.FormBackColor, Color.FromArgb(246, 146, 52));
			SetPropertyValue(ControlColors.LabelBackColor, Color.FromArgb(246, 146, 52));
			SetPropertyValue(ControlColors.LabelForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.ListViewBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.ListViewForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.PanelBackColor, Color.Black);
			SetPropertyValue(ControlColors.PanelForeColor, Color.Black);
			SetPropertyValue(ControlColors.ProgressBarBackColor, Color.White);
			// A lighter orange than the form colour, drawn on the white background set just above.
			SetPropertyValue(ControlColors.ProgressBarBarColor, Color.FromArgb(246, 190, 100));
			SetPropertyValue(ControlColors.PopupMenuBackColor, Color.FromArgb(197, 197, 197));
			SetPropertyValue(ControlColors.PopupMenuForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.StatusBarBackColor, Color.FromArgb(83, 83, 83));
			SetPropertyValue(ControlColors.SeparatorColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.TextBoxBackColor, SystemColors.Window);
			SetPropertyValue(ControlColors.TextBoxForeColor, SystemColors.ControlText);
			SetPropertyValue(ControlColors.MessageWindowColor, Color.FromArgb(195, 195, 195));
			SetPropertyValue(ControlColors.NoneColor, Color.White);
		}
	}
}
