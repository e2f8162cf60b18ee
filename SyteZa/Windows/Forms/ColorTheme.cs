using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
	/// <summary>
	/// Base theme: maps every ControlColors key to a Color and walks a control tree to paint each
	/// control from that table. Subclasses only overwrite values.
	/// </summary>
	public class ColorTheme
	{
		protected string m_themeName;
		protected Hashtable m_colorsPallete;
		

		public ColorTheme()
		{
			m_themeName = "Default";
			// Every key is added here, so subclasses can rely on SetPropertyValue finding it.
			// Hashtable.Add throws on a duplicate key, so each constant may appear only once.
			m_colorsPallete = new Hashtable();
			m_colorsPallete.Add(ControlColors.ButtonBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.ButtonForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.ButtonActiveBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.ButtonActiveForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.FormBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.LabelBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.LabelForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.ListViewBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.ListViewForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.PanelBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.PanelForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.ProgressBarBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.ProgressBarBarColor, Color.White);
			m_colorsPallete.Add(ControlColors.PopupMenuBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.PopupMenuForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.SeparatorColor, Color.White);
			m_colorsPallete.Add(ControlColors.StatusBarBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.TextBoxBackColor, Color.White);
			m_colorsPallete.Add(ControlColors.TextBoxForeColor, Color.White);
			m_colorsPallete.Add(ControlColors.MessageWindowColor, Color.White);
			m_colorsPallete.Add(ControlColors.NoneColor, Color.White);
		}

		/// <summary>
		/// Must call this method when the theme object is destroyed
		/// </summary>
		public void Dispose()
		{
			// After this, every lookup falls back to White and SetPropertyValue ignores all keys,
			// since none exist any more.
			m_colorsPallete.Clear();
		}

		/// <summary>
		/// Name of the Color theme
		/// </summary>
		public string Name
		{
			get
			{
				return m_themeName;
			}
			set
			{
				m_themeName = value;
			}
		}

		/// <summary>
		/// Hashtable for all the colors values that are in this theme.
		/// </summary>
		/// <value>The color palette.</value>
		public Hashtable ColorPalette
		{
			get
			{
				// This is the live table, not a copy, so changes made through it show up in later
				// SetColor calls. Values must be Color, or the lookups' cast throws
				// InvalidCastException.
				return m_colorsPallete;
			}
		}

		/// <summary>
		/// Set the color to the hashspace that have the name 'key'.
		/// </summary>
		/// <param name="key">Name of the object that holds the 'value'.</param>
		/// <param name="value">Color value to be stored for the key.</param>
		protected void SetPropertyValue(string key, Color value)
		{
			// Unknown keys are dropped without error, and a null key makes Hashtable throw.
			if (m_colorsPallete.ContainsKey(key))
			{
				m_colorsPallete[key] = value;
			}
		}

		/// <summary>
		/// Get the color of the hashspace that have the name 'key'.
		/// </summary>
		/// <param name="key">Name of hash space to look for color from.</param>
		/// <returns>Color value that is stored in the hashspace.</returns>
		private Color GetPropertyValue(string key)
		{
			if (m_colorsPallete.ContainsKey(key)) return ((Color)m_colorsPallete[key]);
			else return Color.White;
		}

		#region SetColor Method for Controls
		/// <summary>
		/// Sets the color of the control to match theme setup.
		/// </summary>
		/// <param name="control">Control that is changed match Theme color.</param>
		public void SetColor(Control control)
		{
			if (control == null) return;

			// The first matching branch wins, so order matters: TabPage derives from Panel and
			// must be tested first, and LinkLabel is a Label. A control matching no branch keeps
			// its colours, but its children are still visited.
			if (control is Form)
			{
				control.BackColor = GetPropertyValue(ControlColors.FormBackColor);
			}
			else if (control is TabControl)
			{
				TabControl tControl = (TabControl)control;
				foreach (TabPage page in tControl.TabPages)
				{
					page.BackColor = GetPropertyValue(ControlColors.FormBackColor);
					page.ForeColor = GetPropertyValue(ControlColors.ButtonForeColor);
					SetColor(page);
				}
			}
			else if (control is TabPage)
			{
				control.BackColor = GetPropertyValue(ControlColors.FormBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.ButtonForeColor);
			}
			else if (control is Button || control is ImageButton)
			{
				control.BackColor = GetPropertyValue(ControlColors.ButtonBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.ButtonForeColor);
			}
			else if (control is KeyBoard)
			{
				control.BackColor = GetPropertyValue(ControlColors.FormBackColor);
				((KeyBoard)control).ButtonBackColor = GetPropertyValue(ControlColors.ButtonBackColor);
				((KeyBoard)control).ButtonForeColor = GetPropertyValue(ControlColors.ButtonForeColor);
			}
			else if (control is CheckBox || control is Label || control is SeparateLabel || control is LinkLabel)
			{
				control.BackColor = GetPropertyValue(ControlColors.LabelBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.LabelForeColor);
				
				if (control is SeparateLabel) ((SeparateLabel)control).SeparatorColor = GetPropertyValue(ControlColors.SeparatorColor);
				if (control is LinkLabel) ((LinkLabel)control).LinkColor = GetPropertyValue(ControlColors.LabelForeColor);
			}
			else if (control is CustomListBox || control is ButtonListBox || control is ListView)
			{
				control.BackColor = GetPropertyValue(ControlColors.ListViewBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.ListViewForeColor);
			}
			else if (control is Panel)
			{
				control.BackColor = GetPropertyValue(ControlColors.PanelBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.PanelForeColor);
			}
			else if (control is CustomMenu)
			{
				control.BackColor = GetPropertyValue(ControlColors.PopupMenuBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.PopupMenuForeColor);
			}
			else if (control is ComboBox || control is NumericUpDown || control is TextBox)
			{
				control.BackColor = GetPropertyValue(ControlColors.TextBoxBackColor);
				control.ForeColor = GetPropertyValue(ControlColors.TextBoxForeColor);
			}
			else if (control is ProgressBarEx)
			{
				// ForeColor is left unchanged for progress bars.
				control.BackColor = GetPropertyValue(ControlColors.ProgressBarBackColor);
				((ProgressBarEx)control).BarColor = GetPropertyValue(ControlColors.ProgressBarBarColor);
			}

			// Recursing into every child lets one call on a Form theme the whole window. Recursion
			// depth equals nesting depth.
			if (control.Controls.Count > 0)
			{
				foreach (Control ctl in control.Controls)
				{
					SetColor(ctl);
				}
			}
		}
		#endregion

		#region Method for getting colors

		/// <summary>
		/// Public lookup, also covering keys SetColor never reads, such as ButtonActiveBackColor,
		/// StatusBarBackColor and MessageWindowColor. Unknown keys give White.
		/// </summary>
		public Color GetControlColor(string colorName)
		{
			if (m_colorsPallete.ContainsKey(colorName)) return ((Color)m_colorsPallete[colorName]);
			else return Color.White;
		}
		#endregion
	}
}
