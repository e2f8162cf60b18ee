/*
 * On-screen keyboard control: it lays out labels from a LanguageMap as rows of KeyButtons sized to
 * fill the control, paints them through an offscreen bitmap, and turns clicks into text or keys
 * sent through Core, plus a ButtonClick event. Setting KeyMap, Language or Layout goes through
 * UpdateLanguageMap, which rebuilds the label array for the current KeyType and calls Refresh to
 * recompute the rows. KeyType and Symbols only relabel the existing buttons. A mouse down records
 * the hit button and draws it pressed, the click acts on it, and mouse up redraws it normally.
 * Resize must create the offscreen bitmap before OnPaint can draw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SyteZa.Win32;

namespace SyteZa.Windows.Forms
{
	[System.ComponentModel.DesignerCategory("Code")]

	public class KeyBoard : System.Windows.Forms.Control
	{		
		/// <summary>
		/// Created together in Resize and replaced together when the size changes; OnPaint draws
		/// into m_gxOff, so it relies on Resize having run first.
		/// </summary>
		private Graphics m_gxOff;					// offscreen graphics
		private Bitmap m_bmpOffscreen;				// offscreen bitmap

		private Color m_buttonBackColor;
		private Color m_buttonForeColor;
		private Color m_buttonSelectBackColor;
		private Color m_buttonSelectForeColor;
		private ButtonType m_buttonType;


		ArrayList m_buttonArray;
		/// <summary>
		/// ButtonRow objects in top-to-bottom order; Refresh rebuilds the list, and painting,
		/// HitTest and Symbols walk it row by row and button by button.
		/// </summary>
		ArrayList m_rowsArray;
		Image m_imageKey;					// Button image
		Image m_imageKeyDown;				// Button image down
		
		bool m_bNumericOnly;
		/// <summary>
		/// One label per symbol key, sized by UpdateLanguageMap to m_languageMap.Length; the four
		/// command keys are not in it.
		/// </summary>
		string [] m_symbolsArray;
		KeyType m_keyType;

		LanguageMap m_languageMap; 
		/// <summary>
		/// Button under the last mouse down, or null when the press missed every key; OnClick and
		/// OnMouseUp act on it.
		/// </summary>
		KeyButton m_activeButton;
		/// <summary>
		/// The key whose label ("123" or "ABC") names the set it switches to; Refresh finds it
		/// again whenever it builds the last row.
		/// </summary>
		KeyButton m_switchButton;

		/// <summary>
		/// Flipped by each Shift press; decides whether leaving the numeric set returns to Upper or
		/// Lower.
		/// </summary>
		bool m_bShiftPressed;

		public event ButtonClickEventHandler ButtonClick;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// m_languageMap and m_symbolsArray start null, so nothing is laid out until KeyMap is set.
		/// </summary>
		public KeyBoard()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Don't participate in cycling thru the Parent's controls an apply 
			// focus. ie. This control can't be focused.
			// (User is allowed to manualy focus the control though).
			TabStop = false;
			SetStyle(ControlStyles.Selectable, false);

			Font = new System.Drawing.Font("Tahoma", 10.0f, System.Drawing.FontStyle.Bold); 
			BackColor = SystemColors.Control;
			ForeColor = SystemColors.ControlText;

			m_bShiftPressed = false;
			
			m_buttonArray = new ArrayList();
			m_rowsArray = new ArrayList();

			m_buttonBackColor = SystemColors.Control;
			m_buttonForeColor = SystemColors.ControlText;
			m_buttonType = SyteZa.Windows.Forms.ButtonType.Standard;
			
			m_buttonSelectBackColor = SystemColors.ControlText;
			m_buttonSelectForeColor = SystemColors.Window;

			m_bNumericOnly = false;
		}
	

		#region Properties

		public ButtonType ButtonType
		{ 
			get{ return m_buttonType; }
			set { 
				if (value != m_buttonType)
				{
					m_buttonType = value; 
					Invalidate();
				}
			}
		}

		public Image ImageKey
		{
			get {return m_imageKey;}
			set{  
				if (value != m_imageKey) 
				{
					m_imageKey = value;
					if (m_imageKey != null) Invalidate();
				}
			}
		}

		public Image ImageKeyDown
		{
			get {return m_imageKeyDown;}
			set{  
				if (value != m_imageKeyDown) 
				{
					m_imageKeyDown = value;
					if (m_imageKeyDown != null) Invalidate();
				}
			}
		}
		
		public bool NumericOnly
		{
			get {return m_bNumericOnly;}
			set{  
				if (m_bNumericOnly != value) 
				{
					m_bNumericOnly = value;
					// Turning it on switches to the numeric set; turning it off leaves the current
					// set. While it is on, OnClick sends nothing for "ABC".
					if (m_bNumericOnly) this.KeyType = SyteZa.Windows.Forms.KeyType.Numeric;
				}
			}
		}

		public System.Collections.ArrayList Rows
		{
			// Callers get the live list, which Refresh clears on every rebuild.
			get { return m_rowsArray; }
		}
	

		public string[] Symbols
		{
			get {return m_symbolsArray;}
			set{  
				// Needs m_symbolsArray already sized by UpdateLanguageMap and value no longer than
				// it, otherwise Array.Copy throws. A null value or a missing map leaves everything
				// unchanged.
				if (value != null && m_languageMap != null)
				{
					Array.Clear(m_symbolsArray, 0, m_languageMap.Length);
					
					for(int i = 0; i < m_symbolsArray.Length; i++)
						m_symbolsArray[i] = String.Empty;
					
					Array.Copy(value, m_symbolsArray, value.Length);

					// Labels are assigned across rows in order. Buttons past the symbol count are
					// blanked unless they carry a command key's label ("123" or "ABC" on the switch
					// key), so those keys survive a switch between sets.
					int index = 0;
					foreach(ButtonRow row in m_rowsArray)
						foreach(KeyButton btn in row.Buttons)
						{
							// Example: 26 symbols in rows of 5 give buttons 0 to 25 their labels;
							// the command keys come after them and keep their own labels.
							if (index < m_symbolsArray.Length) btn.Text = m_symbolsArray[index];
							else if (btn.Text != "__" && btn.Text != "123" && btn.Text != "ABC" && btn.Text != "<-" && btn.Text != "Shift") btn.Text = String.Empty;

							index++;
						}
					
					Invalidate();
				}
			}
		}

		public string Language
		{
			// Both accessors use m_languageMap, so KeyMap must be set first.
			get {return m_languageMap.Language;}
			set {
				if (value != null && m_languageMap.Language != value) 
				{
					m_languageMap.Language = value;
					UpdateLanguageMap();
				}
			}
		}

		public KeyboardLayout Layout
		{
			get {return m_languageMap.Layout;}
			// Also needs KeyMap first; a change rebuilds labels and rows.
			set {if (m_languageMap.Layout != value) {m_languageMap.Layout = value; UpdateLanguageMap();}}
		}

		public LanguageMap KeyMap
		{
			get {return m_languageMap;}
			set {
				if (value != m_languageMap) {
					m_languageMap = value; 
					UpdateLanguageMap();
				}
			}
		}

		public KeyType KeyType
		{
			get {return m_keyType;}
			set {
				if (value != m_keyType) 
				{
					m_keyType = value;

					// Relabels through Symbols without rebuilding rows, so the grid keeps the size
					// computed for the set that was shown before.
					if (m_languageMap != null)
					{
						switch(m_keyType)
						{
							case SyteZa.Windows.Forms.KeyType.Lower: this.Symbols = m_languageMap.Lower; break;
							case SyteZa.Windows.Forms.KeyType.Upper: this.Symbols = m_languageMap.Upper; break;
							case SyteZa.Windows.Forms.KeyType.Numeric: this.Symbols = m_languageMap.Numeric; break;
						} 
					}
				}
			}
		}
		
		#endregion

		#region GetSet

		public Color ButtonBackColor
		{ 
			get{ return m_buttonBackColor; }
			set { 
				if (value != m_buttonBackColor)
				{
					m_buttonBackColor = value; 
					Invalidate();
				}
			}
		}

		public Color ButtonForeColor
		{ 
			get{ return m_buttonForeColor; }
			set 
			{ 
				if (value != m_buttonForeColor)
				{
					m_buttonForeColor = value;
					Invalidate();
				}
			}
		}

		public Color ButtonSelectBackColor
		{ 
			get{ return m_buttonSelectBackColor; }
			set { 
				if (value != m_buttonSelectBackColor)
				{
					m_buttonSelectBackColor = value; 
					Invalidate();
				}
			}
		}

		public Color ButtonSelectForeColor
		{ 
			get{ return m_buttonSelectForeColor; }
			set { 
				if (value != m_buttonSelectForeColor)
				{
					m_buttonSelectForeColor = value; 
					Invalidate();
				}
			}
		}

		#endregion

		/// <summary>
		/// Every button is drawn in normal colours into the offscreen bitmap, and the result goes
		/// to the screen in one DrawImage. Together with the empty OnPaintBackground, this stops
		/// flicker. The pressed look comes only from the mouse handlers, except Image-style keys,
		/// which choose their picture from Selected.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			m_gxOff.Clear(BackColor);

			foreach(ButtonRow row in m_rowsArray)
				foreach(KeyButton button in row.Buttons)
					DrawButton(button, m_gxOff, button.Bounds, m_buttonForeColor, m_buttonBackColor, Color.Black);

			// Transfer image to screen.
			e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Do nothing. Base control clears background causing flicker.
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{					
			base.OnMouseDown(e);

			// The pressed button is drawn straight to the screen through CreateGraphics rather
			// than by invalidating the control.
			m_activeButton = HitTest(e.X, e.Y);
			if (m_activeButton != null) 
			{
				m_activeButton.Selected = true;
				Graphics gx = CreateGraphics();
				try
				{
					if (m_activeButton.Selected == false)
						DrawButton(m_activeButton, gx, m_activeButton.Bounds, m_buttonForeColor, m_buttonBackColor, Color.Black);
					else
						DrawButton(m_activeButton, gx, m_activeButton.Bounds, m_buttonSelectForeColor, m_buttonSelectBackColor, Color.Black);
				}finally {if (gx != null) gx.Dispose();}
			}
		}

		protected override void OnClick(EventArgs e)
		{		
			// Acts on the button from the last mouse down. Pressing "ABC" while NumericOnly is on
			// sends nothing but still raises ButtonClick.
			if (m_activeButton != null && m_activeButton.Text != null)
			{
				if (m_activeButton.Text != "ABC" || !m_bNumericOnly)
				{
					if (m_activeButton.Text == "Shift")
					{
						// In the numeric set, Shift only flips m_bShiftPressed, which takes effect
						// when "ABC" returns to letters; in a letter set it also swaps Upper and
						// Lower.
						m_bShiftPressed = !m_bShiftPressed;

						if (m_keyType != SyteZa.Windows.Forms.KeyType.Numeric) 
							this.KeyType = (m_keyType == SyteZa.Windows.Forms.KeyType.Upper ? SyteZa.Windows.Forms.KeyType.Lower : m_keyType == SyteZa.Windows.Forms.KeyType.Numeric ? SyteZa.Windows.Forms.KeyType.Lower : SyteZa.Windows.Forms.KeyType.Upper);
					}
					else if (m_activeButton.Text == "123" || m_activeButton.Text == "ABC")
					{
						// The switch label before flipping names the target. Example: in Lower
						// with shift on, "123" goes to Numeric and the label becomes "ABC";
						// pressing it again goes to Upper and the label becomes "123".
						if (m_bShiftPressed) this.KeyType = (m_switchButton.Text == "123" ? SyteZa.Windows.Forms.KeyType.Numeric : SyteZa.Windows.Forms.KeyType.Upper);
						else this.KeyType = (m_switchButton.Text == "123" ? SyteZa.Windows.Forms.KeyType.Numeric : SyteZa.Windows.Forms.KeyType.Lower);

						m_switchButton.Text = (m_switchButton.Text == "123" ? "ABC" : "123");
						m_activeButton.Text = m_switchButton.Text;
					}
					else if (m_activeButton.Text == "__")
					{
						// "__" is the label of the space key.
						Core.SendKeyboardString(" ");
					}
					else if (m_activeButton.Text == "<-")
					{
						Core.SendKeyboardKey((byte)VK.BACK);
					}
					else Core.SendKeyboardString(m_activeButton.Text);
				}

				// Raised for every key that was hit, including command keys.
				OnButtonClick(this, new ButtonClickEventArgs(m_activeButton));
			}
			base.OnClick(e);
		}

		/// <summary>
		/// Clears Selected so that DrawButton shows the normal colours, or the up image for the
		/// Image style.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (m_activeButton != null) 
			{
				m_activeButton.Selected = false;
				Graphics gx = CreateGraphics();
				try
				{
					if (m_activeButton.Selected == false) 
						DrawButton(m_activeButton, gx, m_activeButton.Bounds, m_buttonForeColor, m_buttonBackColor, Color.Black);
					else 
						DrawButton(m_activeButton, gx, m_activeButton.Bounds, m_buttonSelectForeColor, m_buttonSelectBackColor, Color.Black);
				}
				finally {if (gx != null) gx.Dispose();}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Runs before base.OnResize, so the bitmap and rows already match the new size when
			// Resize handlers fire.
			Resize();
			base.OnResize(e);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			if (Parent != null)
			{
				foreach(ButtonRow row in m_rowsArray)
					row.InitButtons();
			}
		}

		public void Resize()
		{
			// Rebuilds only when there is no bitmap yet, or when the control has a positive size
			// that differs from the bitmap's.
			if (m_bmpOffscreen == null || 
				(Width > 0 && Height > 0 && m_bmpOffscreen != null && 
				 (Width != m_bmpOffscreen.Width || Height != m_bmpOffscreen.Height)))
		
			{
				if (m_bmpOffscreen != null)
				{
					m_bmpOffscreen.Dispose();
					m_gxOff.Dispose();
					GC.Collect();
				}

				m_bmpOffscreen = new Bitmap(Width, Height);
				m_gxOff = Graphics.FromImage(m_bmpOffscreen);
				Refresh();
			}		
		}

		/// <summary>
		/// Lays out Length + 4 keys as a grid whose cells keep the control's aspect ratio, then
		/// repaints through base.Refresh. It returns without repainting while there are no labels.
		/// </summary>
		public void Refresh()
		{
			if (m_symbolsArray == null) return;
			if (m_symbolsArray.Length > 0)
			{
				double sw = Width - 1;
				double sh = Height - 1;
			
				int index = m_symbolsArray.Length;

				// calculate each button surface
				double area = (sw * sh);
				// Example: Width 201, Height 101 and 26 symbols give sw 200, sh 100, 30 keys and
				// about 666.67 square pixels per key.
				double wh = area / (m_symbolsArray.Length + 4);

				// calculate its width and height
				double aspect = sw / sh;

				// Solving w * h = wh with w / h = aspect gives h = sqrt(666.67 / 2) = 18.26 and w
				// = 36.51. The added 0.5 makes the int casts round, giving 18 and 37.
				double h = Math.Sqrt(wh / aspect);
				double w = aspect * h;

				h += 0.5;
				w += 0.5;

				int rowHeight = (int)h;
				int keyWidth = (int)w;
				
				// Convert.ToInt32 rounds to nearest, ties to even: 200 / 37 = 5.41 gives 5
				// columns. The 15 leftover pixels are spread across them, so each key becomes 37 +
				// 3 = 40 wide.
				int cols = Convert.ToInt32(sw/keyWidth);
				keyWidth = (int)w + Convert.ToInt32((sw - cols*keyWidth)/cols);

				// The Length + 4 keys fill whole rows, rounded up. In the example 30 / 5 = 6 rows,
				// so round(100 / 6) = 17 pixels per row.
				rowHeight = Convert.ToInt32(sh/((m_symbolsArray.Length + 4 + cols - 1)/cols));
				int rowLength = cols;

				Rows.Clear();

				// Each pass copies the next cols labels into a row placed at Rows.Count *
				// rowHeight. index counts the labels not yet placed, and cols shrinks to it for a
				// short final row.
				for(int i = 0; i < m_symbolsArray.Length;)
				{
					if (index < cols) cols = index;
					string[] array = new string[cols];
					index -= cols;
					Array.Copy(m_symbolsArray, i, array, 0 , cols);

					ButtonRow row = new ButtonRow(array, 0, Rows.Count*rowHeight);
					
					row.RowSpace = 0;
					row.ButtonWidth = keyWidth;
					row.ButtonHeight = rowHeight;

					foreach(KeyButton b in row.Buttons)
					{
						b.Image = m_imageKey;
						b.ImageDown = m_imageKeyDown;
					}

					// index reaches zero only on the final row, so the four command keys sit after
					// the last symbol, or on a row of their own when that row has no room for them.
					// m_switchButton is found again on every rebuild.
					if (index == 0) 
					{
						// Example: 26 symbols leave 1 on the last row, and 1 + 4 = 5 fits in 5
						// columns, so the commands join that row. A final row of 2 symbols would
						// give 6 > 5 and push them onto a row of their own.
						if (array.Length + 4 > rowLength)
						{
							Rows.Add(row);
							row = new ButtonRow(new string[0], 0, Rows.Count*rowHeight);
							row.RowSpace = 0;
							row.ButtonWidth = keyWidth;
							row.ButtonHeight = rowHeight;
						}
						row.Add("__");
						// The switch key is labelled with the set it leads to, not the one shown.
						if (m_keyType == SyteZa.Windows.Forms.KeyType.Numeric) row.Add("ABC"); else row.Add("123");
						row.Add("<-");
						row.Add("Shift");

						foreach(KeyButton b in row.Buttons)
						{
							b.Image = m_imageKey;
							b.ImageDown = m_imageKeyDown;

							if (b.Text == "123" || b.Text == "ABC") m_switchButton = b;
						}
					}

					Rows.Add(row);

					i += cols;
				}
			}

			base.Refresh ();
		}
		
		/// <summary>
		/// Passes the given sender through; override this to handle clicks without subscribing.
		/// </summary>
		protected virtual void OnButtonClick(object sender, ButtonClickEventArgs e)
		{
			if (ButtonClick != null) ButtonClick(sender, e);
		}

		#region Internals
		
		/// <summary>
		/// Replaces the label array with one of the map's Length, fills it with empty strings and
		/// copies the current KeyType's set over its start. A set longer than Length makes
		/// Array.Copy throw. Because the array is replaced, Refresh rebuilds the whole grid.
		/// </summary>
		private void UpdateLanguageMap()
		{
			if (m_languageMap != null)
			{
				m_symbolsArray = new string[m_languageMap.Length];
				Array.Clear(m_symbolsArray, 0, m_languageMap.Length);
					
				for(int i = 0; i < m_languageMap.Length; i++)
					m_symbolsArray[i] = "";

				switch(m_keyType)
				{
					case SyteZa.Windows.Forms.KeyType.Lower: Array.Copy(m_languageMap.Lower, m_symbolsArray, m_languageMap.Lower.Length); break;
					case SyteZa.Windows.Forms.KeyType.Upper: Array.Copy(m_languageMap.Upper, m_symbolsArray, m_languageMap.Upper.Length); break;
					case SyteZa.Windows.Forms.KeyType.Numeric: Array.Copy(m_languageMap.Numeric, m_symbolsArray, m_languageMap.Numeric.Length); break;
				}
			}
			else this.Symbols = new string[]{""};

			Refresh();
		}

		/// <summary>
		/// Scans every button and returns the last one whose bounds contain the point and whose
		/// Text is not null, or null if there is none.
		/// </summary>
		private KeyButton HitTest(int X, int Y)
		{
			KeyButton retButton = null;
			
			foreach(ButtonRow row in m_rowsArray)
				foreach(KeyButton button in row.Buttons)
					if (button.Bounds.Contains(X, Y) && button.Text != null) {retButton = button;}						
			
			return retButton;
		}

		/// <summary>
		/// Insets the key by the system border width on each side and centres the text in the
		/// result using MeasureString. Example: a border of 1 turns a 40 x 17 key into a 38 x 15
		/// face.
		/// </summary>
		private void DrawButton(KeyButton button, Graphics gx, Rectangle rect, Color foreColor, Color backColor, Color borderColor)
		{
			int borderThick = SystemInformation.BorderSize.Width;

			Rectangle btnRect = new Rectangle(rect.Left + borderThick, rect.Top + borderThick, rect.Width - (2 * borderThick), rect.Height - (2 * borderThick));

			SizeF sz = gx.MeasureString(button.Text, Font);

			int x = btnRect.Left + ((int)((btnRect.Width - sz.Width) / 2));
			int y = btnRect.Top + ((int)((btnRect.Height - sz.Height) / 2)); 

			// Setup brushes and pens.
			Brush backBrush = new SolidBrush(backColor);
			Brush foreBrush = new SolidBrush(foreColor);

			Pen borderPen = new Pen(borderColor, borderThick);         
			Pen shadowPen = new Pen(SystemColors.InactiveBorder, borderThick);

			// Draw the Key.
			switch(m_buttonType)
			{
				case SyteZa.Windows.Forms.ButtonType.Standard:
					gx.FillRectangle(backBrush, btnRect);
					gx.DrawString(button.Text, Font, foreBrush, x, y);
					gx.DrawRectangle(borderPen, btnRect);
					break;
				case SyteZa.Windows.Forms.ButtonType.Frame3D:
					gx.FillRectangle(backBrush, btnRect);
					gx.DrawString(button.Text, Font, foreBrush, x, y);
					gx.DrawLine(shadowPen, btnRect.Left, btnRect.Top, btnRect.Right, btnRect.Top);
					gx.DrawLine(shadowPen, btnRect.Left, btnRect.Top, btnRect.Left, btnRect.Bottom);
					gx.DrawLine(borderPen, btnRect.Left, btnRect.Bottom, btnRect.Right, btnRect.Bottom);
					gx.DrawLine(borderPen, btnRect.Right, btnRect.Top, btnRect.Right, btnRect.Bottom);
					break;
				case SyteZa.Windows.Forms.ButtonType.Image:
					// The Image style needs both images; if either is missing, the key is drawn
					// like Standard.
					if (m_imageKey != null && m_imageKeyDown != null)
					{
						if (button.Selected == false) gx.DrawImage(m_imageKey, btnRect, new Rectangle(0, 0, m_imageKey.Width, m_imageKey.Height), GraphicsUnit.Pixel);
						else gx.DrawImage(m_imageKeyDown, btnRect, new Rectangle(0, 0, m_imageKeyDown.Width, m_imageKeyDown.Height), GraphicsUnit.Pixel);
						gx.DrawString(button.Text, Font, foreBrush, x, y);
					}
					else 
					{

						gx.FillRectangle(backBrush, btnRect);
						gx.DrawString(button.Text, Font, foreBrush, x, y);
						gx.DrawRectangle(borderPen, btnRect);
					}
					break;
			}

			// Clean up.
			borderPen.Dispose();
			shadowPen.Dispose();

			backBrush.Dispose();
			foreBrush.Dispose();
		}
			
		#endregion

   
		/// <summary>
		/// The designer container is released only on an explicit Dispose; the base control is
		/// disposed either way.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
