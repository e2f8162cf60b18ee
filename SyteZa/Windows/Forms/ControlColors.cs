/*
 * Defines the string keys under which a ColorTheme palette stores each colour, and each constant's
 * value is spelled the same as its name. ColorTheme's constructor adds every one of these keys
 * with White. Theme subclasses can only overwrite keys that are already present, so a new constant
 * must also be added there.
 */
using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
	public class ControlColors
	{
		/// <summary>
		/// SetColor reads this for both Button and ImageButton controls, and ButtonForeColor also
		/// colours the text of tab pages.
		/// </summary>
		public const string ButtonBackColor = "ButtonBackColor";
		public const string ButtonForeColor = "ButtonForeColor";
		public const string ButtonActiveBackColor = "ButtonActiveBackColor";
		public const string ButtonActiveForeColor = "ButtonActiveForeColor";
		public const string FormBackColor = "FormBackColor";
		public const string LabelBackColor = "LabelBackColor";
		public const string LabelForeColor = "LabelForeColor";
		public const string ListViewBackColor = "ListViewBackColor";
		public const string ListViewForeColor = "ListViewForeColor";
		public const string PanelBackColor = "PanelBackColor";
		public const string PanelForeColor = "PanelForeColor";
		public const string ProgressBarBackColor = "ProgressBarBackColor";
		public const string ProgressBarBarColor = "ProgressBarBarColor";
		public const string PopupMenuBackColor = "PopupMenuBackColor";
		public const string PopupMenuForeColor = "PopupMenuForeColor";
		public const string SeparatorColor = "SeparatorColor";
		public const string StatusBarBackColor = "StatusBarBackColor";
		public const string TextBoxBackColor = "TextBoxBackColor";
		public const string TextBoxForeColor = "TextBoxForeColor";
		public const string MessageWindowColor = "MessageWindowColor";
		public const string NoneColor = "NoneColor";

		public ControlColors()
		{
		}
	}
}
