/*
 * Shows the employee's personal data (login, surname and first name, nickname, gender and a grid
 * of phone numbers) and lets the user edit and save it. The constructor subscribes to App.Instance
 * events, and selecting the first tab disables the form and requests the data.
 * OnPersonalInfoReceived stores the reply in m_employee and fills the controls from it. Each edit
 * is compared with m_employee by IsPersonalInfoChanged, which enables or disables Save. Phone
 * cells are edited through a hidden text box or combo box placed over the current cell. Save
 * copies the controls back into m_employee and sends it, and SavingComplete reports the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyteZa;
using SyteZa.MiteVo;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.Tariffs;
using SyteZa.Windows.Forms;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient
{
	public class frmPersonalSettings : Controls.SettingsForm
	{
		#region InitializeComponent()
		private System.ComponentModel.IContainer components;

		private MainMenu mainMenu1;
		private ImageButton btnSavePersonalSettings;
		private TabControl tabControlForm;
		private TabPage tabPagePersonalInfo;
		private ImageButton btnAddPhone;
		private DataGrid dgrPhones;
		private SeparateLabel splContacts;
		private TextBox txtNickName;
		private TextBox txtFirstName;
		private TextBox txtSecondName;
		private ComboBox cmbGender;
		private SeparateLabel splName;
		private ImageButton btnChangePassword;
		private TextBox txtLogin;
		private SeparateLabel splLogin;
		private SeparateLabel lblNickName;
		/// <summary>
		/// Created in the constructor rather than in InitializeComponent, and added to
		/// dgrPhones.Controls in Load. Its bounds therefore come straight from GetCellBounds, in
		/// grid coordinates.
		/// </summary>
		private readonly ComboBox cmbPhoneTypes;
		private readonly TextBox txtGridEditor;
		/// <summary>
		/// The last data received or saved, which IsPersonalInfoChanged compares the controls
		/// against. While it is null, no change is ever reported and the "+" button does nothing.
		/// </summary>
		private EmployeeInfo m_employee;
		/// <summary>
		/// True while OnPersonalInfoReceived fills the controls. UpdatePersonalInfo returns at once
		/// while it is set.
		/// </summary>
		private bool m_isUpdating;
		/// <summary>
		/// Set by SavingComplete when a save fails, so the next Save click resends m_employee even
		/// when the controls match it.
		/// </summary>
		private bool m_saveFailed;
		/// <summary>
		/// Read once from the primary screen in the constructor. These are used to size the phone
		/// grid and its columns.
		/// </summary>
		private int ScreenWidth;
		private int ScreenHeight;
		private readonly ComboBox cmbTimeUnits;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			mainMenu1 = new MainMenu();
			btnSavePersonalSettings = new ImageButton();
			tabControlForm = new TabControl();
			tabPagePersonalInfo = new TabPage();
			lblNickName = new SeparateLabel();
			btnAddPhone = new ImageButton();
			dgrPhones = new DataGrid();
			splContacts = new SeparateLabel();
			txtNickName = new TextBox();
			txtFirstName = new TextBox();
			txtSecondName = new TextBox();
			cmbGender = new ComboBox();
			splName = new SeparateLabel();
			btnChangePassword = new ImageButton();
			txtLogin = new TextBox();
			splLogin = new SeparateLabel();
			this.tabControlForm.SuspendLayout();
			this.tabPagePersonalInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnSavePersonalSettings
			// 
			this.btnSavePersonalSettings.Location = new System.Drawing.Point(56, 236);
			this.btnSavePersonalSettings.Name = "btnSavePersonalSettings";
			this.btnSavePersonalSettings.Size = new System.Drawing.Size(134, 24);
			this.btnSavePersonalSettings.TabIndex = 15;
			this.btnSavePersonalSettings.Tag = "btnSavePersonalInfo";
			this.btnSavePersonalSettings.Text = "Save";
			this.btnSavePersonalSettings.Click += new System.EventHandler(this.btnSavePersonalSettings_Click);
			// 
			// tabControlForm
			// 
			this.tabControlForm.Controls.Add(this.tabPagePersonalInfo);
			this.tabControlForm.Location = new System.Drawing.Point(8, 8);
			this.tabControlForm.Name = "tabControlForm";
			this.tabControlForm.SelectedIndex = 0;
			this.tabControlForm.Size = new System.Drawing.Size(226, 210);
			this.tabControlForm.TabIndex = 16;
			this.tabControlForm.SelectedIndexChanged += new System.EventHandler(this.tabControlForm_SelectedIndexChanged);
			// 
			// tabPagePersonalInfo
			// 
			this.tabPagePersonalInfo.Controls.Add(this.lblNickName);
			this.tabPagePersonalInfo.Controls.Add(this.btnAddPhone);
			this.tabPagePersonalInfo.Controls.Add(this.dgrPhones);
			this.tabPagePersonalInfo.Controls.Add(this.splContacts);
			this.tabPagePersonalInfo.Controls.Add(this.txtNickName);
			this.tabPagePersonalInfo.Controls.Add(this.txtFirstName);
			this.tabPagePersonalInfo.Controls.Add(this.txtSecondName);
			this.tabPagePersonalInfo.Controls.Add(this.cmbGender);
			this.tabPagePersonalInfo.Controls.Add(this.splName);
			this.tabPagePersonalInfo.Controls.Add(this.btnChangePassword);
			this.tabPagePersonalInfo.Controls.Add(this.txtLogin);
			this.tabPagePersonalInfo.Controls.Add(this.splLogin);
			this.tabPagePersonalInfo.Location = new System.Drawing.Point(4, 25);
			this.tabPagePersonalInfo.Name = "tabPagePersonalInfo";
			this.tabPagePersonalInfo.Size = new System.Drawing.Size(218, 181);
			this.tabPagePersonalInfo.Text = "Личные";
			// 
			// lblNickName
			// 
			this.lblNickName.Location = new System.Drawing.Point(3, 92);
			this.lblNickName.Name = "lblNickName";
			this.lblNickName.Size = new System.Drawing.Size(234, 12);
			this.lblNickName.TabIndex = 15;
			this.lblNickName.Tag = "lblNickName";
			this.lblNickName.Text = "Name";
			// 
			// btnAddPhone
			// 
			this.btnAddPhone.Location = new System.Drawing.Point(196, 150);
			this.btnAddPhone.Name = "btnAddPhone";
			this.btnAddPhone.Size = new System.Drawing.Size(30, 19);
			this.btnAddPhone.TabIndex = 14;
			this.btnAddPhone.Text = "+";
			this.btnAddPhone.Click += new System.EventHandler(this.btnAddPhone_Click);
			// 
			// dgrPhones
			// 
			this.dgrPhones.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
			this.dgrPhones.CaptionVisible = false;
			this.dgrPhones.ColumnHeadersVisible = false;
			this.dgrPhones.Location = new System.Drawing.Point(9, 150);
			this.dgrPhones.Name = "dgrPhones";
			this.dgrPhones.RowHeadersVisible = false;
			this.dgrPhones.Size = new System.Drawing.Size(181, 66);
			this.dgrPhones.TabIndex = 12;
			this.dgrPhones.CurrentCellChanged += new System.EventHandler(this.dgrPhones_CurrentCellChanged);
			this.dgrPhones.GotFocus += new System.EventHandler(this.dgrPhones_GotFocus);
			// 
			// splContacts
			// 
			this.splContacts.Location = new System.Drawing.Point(3, 132);
			this.splContacts.Name = "splContacts";
			this.splContacts.Size = new System.Drawing.Size(234, 12);
			this.splContacts.TabIndex = 10;
			this.splContacts.Tag = "splContacts";
			this.splContacts.Text = "Contacts";
			// 
			// txtNickName
			// 
			this.txtNickName.Location = new System.Drawing.Point(9, 103);
			this.txtNickName.Name = "txtNickName";
			this.txtNickName.Size = new System.Drawing.Size(115, 23);
			this.txtNickName.TabIndex = 9;
			this.txtNickName.Tag = "txtNickName";
			this.txtNickName.TextChanged += new System.EventHandler(this.txtLogin_TextChanged);
			// 
			// txtFirstName
			// 
			this.txtFirstName.Location = new System.Drawing.Point(117, 68);
			this.txtFirstName.Name = "txtFirstName";
			this.txtFirstName.Size = new System.Drawing.Size(101, 23);
			this.txtFirstName.TabIndex = 7;
			this.txtFirstName.Tag = "txtFirstName";
			this.txtFirstName.TextChanged += new System.EventHandler(this.txtLogin_TextChanged);
			// 
			// txtSecondName
			// 
			this.txtSecondName.Location = new System.Drawing.Point(3, 68);
			this.txtSecondName.Name = "txtSecondName";
			this.txtSecondName.Size = new System.Drawing.Size(108, 23);
			this.txtSecondName.TabIndex = 6;
			this.txtSecondName.Tag = "txtSecondName";
			this.txtSecondName.TextChanged += new System.EventHandler(this.txtLogin_TextChanged);
			// 
			// cmbGender
			// 
			this.cmbGender.Location = new System.Drawing.Point(144, 103);
			this.cmbGender.Name = "cmbGender";
			this.cmbGender.Size = new System.Drawing.Size(71, 23);
			this.cmbGender.TabIndex = 5;
			this.cmbGender.SelectedIndexChanged += new System.EventHandler(this.cmbGender_SelectedIndexChanged);
			// 
			// splName
			// 
			this.splName.Location = new System.Drawing.Point(3, 50);
			this.splName.Name = "splName";
			this.splName.Size = new System.Drawing.Size(234, 12);
			this.splName.TabIndex = 4;
			this.splName.Tag = "splName";
			this.splName.Text = "Name";
			// 
			// btnChangePassword
			// 
			this.btnChangePassword.Location = new System.Drawing.Point(107, 21);
			this.btnChangePassword.Name = "btnChangePassword";
			this.btnChangePassword.Size = new System.Drawing.Size(119, 23);
			this.btnChangePassword.TabIndex = 3;
			this.btnChangePassword.Tag = "btnChangePassword";
			this.btnChangePassword.Text = "Change password";
			this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
			// 
			// txtLogin
			// 
			this.txtLogin.Location = new System.Drawing.Point(9, 21);
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(86, 23);
			this.txtLogin.TabIndex = 2;
			this.txtLogin.Tag = "txtLogin";
			this.txtLogin.TextChanged += new System.EventHandler(this.txtLogin_TextChanged);
			// 
			// splLogin
			// 
			this.splLogin.Location = new System.Drawing.Point(3, 3);
			this.splLogin.Name = "splLogin";
			this.splLogin.Size = new System.Drawing.Size(234, 12);
			this.splLogin.TabIndex = 0;
			this.splLogin.Tag = "splLogin";
			this.splLogin.Text = "Login";
			// 
			// frmPersonalSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 295);
			this.ControlBox = false;
			this.Controls.Add(this.tabControlForm);
			this.Controls.Add(this.btnSavePersonalSettings);
			this.Menu = this.mainMenu1;
			this.Name = "frmPersonalSettings";
			this.Text = "frmPersonalSettings";
			this.Load += new System.EventHandler(this.frmPersonalSettings_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmPersonalSettings_Closing);
			this.tabControlForm.ResumeLayout(false);
			this.tabPagePersonalInfo.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The overlay editors and screen sizes are set up before InitializeComponent runs. The
		/// form is then stretched to the full screen and the menu built by the designer is removed.
		/// </summary>
		public frmPersonalSettings()
		{
			components = null;
			cmbPhoneTypes = new ComboBox();
			txtGridEditor = new TextBox();
			ScreenWidth = Screen.PrimaryScreen.Bounds.Width;
			ScreenHeight = Screen.PrimaryScreen.Bounds.Height;
			cmbTimeUnits = new ComboBox();

			InitializeComponent();

			Size = Screen.PrimaryScreen.Bounds.Size;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Menu = null;
			tabControlForm.BackColor = Color.White;

			Strings.Translate(this, "frmPersonalInfo");
			// These three handlers are removed by UnSubscribeEvents, which both Closing and
			// CloseForm call. A second removal of a handler that is no longer attached has no
			// effect.
			App.Instance.PersonalInfoReceived += OnPersonalInfoReceived;
			App.Instance.SimpleCarsReceived += OnCarsReceived;
			App.Instance.PersonalSettingsSaveComplete += SavingComplete;
		}

		public override void OnColorThemeChanged(object sender)
		{
			App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
		}

		/// <summary>
		/// Portrait (height at least width) stacks every section in one column. Landscape puts
		/// login, name and nickname in the left half and the phone contacts in the right half. All
		/// values are read before the Visible check, but nothing moves while the form is hidden.
		/// </summary>
		public override void RealignControls()
		{
			var offset = App.Instance.BorderOffset;
			var statusBarHeight = App.Instance.StatusBarHeight;
			var scale = AppInstance.ScreenScale;
			var currentWidth = Width;
			var currentHeight = Height - TitleBarHeight - statusBarHeight;

			if (!Visible)
				return;

			// The tab control takes all the height above the Save button, which is then centred
			// below it. The height available already excludes the title bar and the status bar.
			tabControlForm.Bounds = new Rectangle(3, 3, Width - 6, currentHeight - btnSavePersonalSettings.Height - 3 - 2*offset);
			btnSavePersonalSettings.Bounds = new Rectangle((currentWidth - btnSavePersonalSettings.Width)/2, tabControlForm.Bottom + offset, btnSavePersonalSettings.Width, btnSavePersonalSettings.Height);

			if (currentHeight >= currentWidth)
			{
				splLogin.Bounds = new Rectangle(offset, (int)(6 * scale), currentWidth - 2 * offset, (int)(20 * scale));
				// Each row starts offset minus 6 scaled pixels below the row above it. With scale
				// 1 and offset 2, splLogin spans 6..26, so txtLogin starts at 6+20+2-6 = 22.
				txtLogin.Bounds = new Rectangle(offset, splLogin.Top + splLogin.Height + offset - (int)(6 * scale), currentWidth / 2 - 2 * offset, txtLogin.Height);
				btnChangePassword.Bounds = new Rectangle(currentWidth / 2 + offset, txtLogin.Top, currentWidth / 2 - 2 * offset, txtLogin.Height);

				splName.Bounds = new Rectangle(offset, txtLogin.Top + txtLogin.Height + offset - (int)(6 * scale), Width - 2 * offset, (int)(20 * scale));
				txtSecondName.Bounds = new Rectangle(offset, splName.Top + splName.Height + offset - (int)(6 * scale), (Width - offset) / 2, txtSecondName.Height);
				txtFirstName.Bounds = new Rectangle(txtSecondName.Right, txtSecondName.Top, (Width - offset) / 2, txtSecondName.Height);

				lblNickName.Bounds = new Rectangle(offset, txtSecondName.Bottom + offset, currentWidth - offset, (int)(20 * scale));
				txtNickName.Bounds = new Rectangle(offset, lblNickName.Bottom + offset - (int)(6 * scale), currentWidth / 2 - offset, cmbGender.Height);
				cmbGender.Bounds = new Rectangle(txtNickName.Right + offset, txtNickName.Top, cmbGender.Width, cmbGender.Height);

				splContacts.Bounds = new Rectangle(offset, txtNickName.Top + txtNickName.Height + offset - (int)(6 * scale), Width - 2 * offset, (int)(20 * scale));
				dgrPhones.Top = splContacts.Top + splContacts.Height + offset;
				btnAddPhone.Top = dgrPhones.Top;
			}
			else
			{
				splLogin.Bounds = new Rectangle(offset, (int)(6 * scale), currentWidth / 2 - offset, (int)(20 * scale));
				// Example of the landscape quarter widths: with width 320 and offset 2, the login
				// box is 320/4-6 = 74 wide. Change password starts at 76 and is 84 wide.
				txtLogin.Bounds = new Rectangle(offset, splLogin.Bottom + offset - (int)(6 * scale), currentWidth / 4 - 3 * offset, txtLogin.Height);
				btnChangePassword.Bounds = new Rectangle(currentWidth / 4 - 2 * offset, txtLogin.Top, currentWidth / 4 + 2 * offset, txtLogin.Height);

				splName.Bounds = new Rectangle(offset, txtLogin.Bottom + offset - (int)(6 * scale), currentWidth / 2 - offset, (int)(20 * scale));
				txtSecondName.Bounds = new Rectangle(offset, splName.Top + splName.Height + offset - (int)(6 * scale), (currentWidth / 2 - offset) / 2, txtSecondName.Height);
				txtFirstName.Bounds = new Rectangle(txtSecondName.Right, txtSecondName.Top, (currentWidth / 2 - offset) / 2, txtSecondName.Height);

				lblNickName.Bounds = new Rectangle(offset, txtSecondName.Bottom + offset, currentWidth / 2 - offset, (int)(20 * scale));
				txtNickName.Bounds = new Rectangle(offset, lblNickName.Bottom + offset - (int)(6 * scale), currentWidth / 4 - offset, cmbGender.Height);
				cmbGender.Bounds = new Rectangle(txtNickName.Right + offset, txtNickName.Top, cmbGender.Width, cmbGender.Height);

				// The contacts section starts at the top of the right half. The grid takes
				// whatever height is left above the "+" button, which is centred under it.
				splContacts.Bounds = new Rectangle(currentWidth/2 + offset, (int) (6*scale), currentWidth/2 - 2*offset, (int) (20*scale));
				dgrPhones.Bounds = new Rectangle(currentWidth/2 + offset, splContacts.Bottom + offset - (int) (6*scale), currentWidth/2 - 2*offset,
												 Height - offset - btnAddPhone.Height - (int)(80 * scale));
				btnAddPhone.Bounds = new Rectangle(currentWidth / 2 + offset + (currentWidth / 2 - btnAddPhone.Width) / 2, dgrPhones.Bottom + offset, btnAddPhone.Width, btnAddPhone.Height);
			}

			// UpdatePhonesGrid also sizes the grid, but only in portrait. In landscape it returns
			// right after binding the data, so the bounds set above are kept.
			UpdatePhonesGrid();
		}

		public override void UpdateData()
		{
			// Save stays disabled until an edit makes the controls differ from freshly loaded
			// data.
			btnSavePersonalSettings.Enabled = false;

			if (tabControlForm.SelectedIndex < 0)
				tabControlForm.SelectedIndex = 0;
			else // the first page is selected from the start here, and selecting it again raises no event
				tabControlForm_SelectedIndexChanged(tabControlForm, EventArgs.Empty);
		}

		/// <summary>
		/// Re-enables the form whatever car list arrives.
		/// </summary>
		void OnCarsReceived(string[] carsIDs, string[] carNumber)
		{
			DisableWhileLoad(false);
		}

		/// <summary>
		/// One item per PhoneType value, labelled with the string found under "str" plus the
		/// value's name. UpdatePhonesGrid uses the same lookup for the cell text.
		/// </summary>
		private void SetComboBoxPhoneTypesValues()
		{
			cmbPhoneTypes.Items.Clear();
			foreach (PhoneType phoneType in EnumEx.GetValues(typeof (PhoneType)))
			{
				cmbPhoneTypes.Items.Add(new PhoneTypeItem(phoneType,
				                                          Strings.Get("str" + phoneType)));
			}
		}

		private void SetComboBoxPhoneTypesSettings()
		{
			cmbPhoneTypes.Name = "cmbPhoneTypes";
			cmbPhoneTypes.Visible = false;
			cmbPhoneTypes.TextChanged += new EventHandler(cmbPhoneTypes_SelectedIndexChanged);
			cmbPhoneTypes.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbPhoneTypes.Font = dgrPhones.Font;
		}

		/// <summary>
		/// The item is picked by comparing its text with the cell's displayed string. If no text
		/// matches, the previous selection stays. The cell is stored in Tag so that the scroll
		/// handler can move the combo back over it. Any failure, such as a cell value that is not a
		/// string, is logged and the combo is not shown.
		/// </summary>
		private void ShowComboBoxPhoneTypes(DataGridCell cell)
		{
			try
			{
				var s = (string)dgrPhones[cell.RowNumber, cell.ColumnNumber];
				for (var i = 0; i < cmbPhoneTypes.Items.Count; i++)
				{
					if (!((PhoneTypeItem)cmbPhoneTypes.Items[i]).Text.Equals(s))
						continue;
					cmbPhoneTypes.SelectedIndex = i;
					break;
				}
				cmbPhoneTypes.Width = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Width;
				cmbPhoneTypes.Left = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Left;
				cmbPhoneTypes.Top = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Top;
				cmbPhoneTypes.Tag = cell;
				cmbPhoneTypes.Visible = true;

				txtGridEditor.Visible = false;
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		private void SetTextBoxGridEditorSettings()
		{
			txtGridEditor.Name = "txtGridEditor";
			txtGridEditor.Visible = false;
			txtGridEditor.TextChanged += new EventHandler(txtGridEditor_TextChanged);
			txtGridEditor.LostFocus += new EventHandler(txtGridEditor_LostFocus);
			txtGridEditor.Font = dgrPhones.Font;
		}

		/// <summary>
		/// The text box is brought to front and focused over the cell. Losing focus hides it again
		/// through txtGridEditor_LostFocus.
		/// </summary>
		private void ShowTextBoxGridEditor(DataGridCell cell)
		{
			txtGridEditor.Text = dgrPhones[cell.RowNumber, cell.ColumnNumber].ToString();
			txtGridEditor.Width = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Width;
			txtGridEditor.Left = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Left;
			txtGridEditor.Top = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Top;
			txtGridEditor.Tag = cell;
			txtGridEditor.Visible = true;
			txtGridEditor.BringToFront();
			txtGridEditor.Focus();

			cmbPhoneTypes.Visible = false;
		}

		/// <summary>
		/// Index 0 stands for Gender true and index 1 for false. UpdateControls maps a missing
		/// gender to -1, and UpdatePersonalInfo saves any index other than 0 as false.
		/// </summary>
		private void SetComboBoxGenderValues()
		{
			cmbGender.Items.Clear();
			cmbGender.Items.Add(Strings.StrMr);
			cmbGender.Items.Add(Strings.StrMrs);
		}

		private void SetDataGridPhonesSettings()
		{
			// The mapping name "ArrayList" matches the type of the list that UpdatePhonesGrid
			// binds, so the grid applies this style to it.
			var tableSttyle = new DataGridTableStyle { MappingName = "ArrayList" };

			var phoneNnumber = new DataGridTextBoxColumn
			{
				MappingName = "PhoneNumber",
				Width = ScreenWidth / (Height >= Width ? 3 : 6)
			};

			var phoneType = new DataGridTextBoxColumn
			{
				MappingName = "PhoneType",
				Width = ScreenWidth * 2 / 5
			};

			tableSttyle.GridColumnStyles.Add(phoneNnumber);
			tableSttyle.GridColumnStyles.Add(phoneType);
			// A grid that edits a cell in a text box of its own (Mono's) hands the number to the
			// form's editor when that box takes the focus.
			phoneNnumber.TextBox.GotFocus += dgrPhones_GotFocus;

			dgrPhones.TableStyles.Add(tableSttyle);
		}

		private void UpdateControls()
		{
			if (m_employee != null)
			{
				txtLogin.Text = m_employee.Login;
				txtFirstName.Text = m_employee.FirstName;
				txtSecondName.Text = m_employee.SecondName;
				txtNickName.Text = m_employee.NickName;

				// Gender true selects index 0, false selects index 1, and a missing value clears
				// the selection.
				cmbGender.SelectedIndex = !m_employee.Gender.HasValue ? -1 : m_employee.Gender.Value ? 0 : 1;

				UpdatePhonesGrid();
			}
		}

		/// <summary>
		/// Rebuilds the grid rows from m_employee.Phones each time it runs, replacing the
		/// DataSource. Each row carries the localized type text for display and the PhoneType value
		/// for saving.
		/// </summary>
		private void UpdatePhonesGrid()
		{
			try
			{
				if (m_employee == null || m_employee.Phones == null)
					return;

				var items = new ArrayList();

				foreach (var phone in m_employee.Phones)
					items.Add(new PhoneDataGridItem(Strings.Get("str" + phone.Type), phone.Number,
						phone.Type));

				dgrPhones.DataSource = items;

				if (Height <= Width)
					return;

				// Portrait sizing example on a 240x320 screen: 2 phones give a height of 2*320/16
				// = 40 and a width of 16*11+14 = 190. Four or more phones give 60 by 192. The grid
				// is centred and "+" sits 5 pixels to its right.
				dgrPhones.Height = items.Count < 4 ? items.Count*ScreenHeight/16 : ScreenHeight/16*3;
				dgrPhones.Width = items.Count < 4 ? ScreenWidth/15*11 + 14 : ScreenWidth/15*12;
				dgrPhones.Left = (Screen.PrimaryScreen.Bounds.Width - dgrPhones.Width)/2;
				btnAddPhone.Left = dgrPhones.Left + dgrPhones.Width + 5;
			}
			catch (Exception e)
			{
				ApplicationLog.LogException(e);
			}
		}

		/// <summary>
		/// A successful save disables Save and clears m_saveFailed. A failed one keeps Save enabled
		/// for a retry.
		/// </summary>
		private void SavingComplete(bool result)
		{
			btnSavePersonalSettings.Enabled = !result;
			m_saveFailed = !result;
		}

		/// <summary>
		/// Creates m_employee if none arrived yet and copies every control into it. Grid rows with
		/// an empty number are left out, so a blank row added with "+" is dropped on save.
		/// </summary>
		private void UpdatePersonalInfo()
		{
			if (m_isUpdating)
				return;
			if (m_employee == null)
				m_employee = new EmployeeInfo();
			m_employee.Login = txtLogin.Text;
			m_employee.FirstName = txtFirstName.Text;
			m_employee.SecondName = txtSecondName.Text;
			m_employee.NickName = txtNickName.Text;
			m_employee.Gender = cmbGender.SelectedIndex == 0;

			var tableData = (ArrayList)dgrPhones.DataSource;
			var itemsCount = tableData != null ? tableData.Count : 0;
			var phones = new List<Phone>();
			for (var i = 0; i < itemsCount; i++)
			{
				var item = (PhoneDataGridItem)tableData[i];
				if (!string.IsNullOrEmpty(item.PhoneNumber))
					phones.Add(new Phone(item.PhoneNumber, item.Type));
			}
			m_employee.Phones = phones.ToArray();
		}

		/// <summary>
		/// Both overlays are hidden first, then the one for the current column is shown. Column 0
		/// gets the text editor and column 1 gets the type combo.
		/// </summary>
		private void ProcessPhoneGridCells()
		{
			cmbPhoneTypes.Visible = false;
			txtGridEditor.Visible = false;

			if (dgrPhones.CurrentCell.ColumnNumber == 0)
			{
				ShowTextBoxGridEditor(dgrPhones.CurrentCell);
			}
			else if (dgrPhones.CurrentCell.ColumnNumber == 1)
			{
				ShowComboBoxPhoneTypes(dgrPhones.CurrentCell);
			}
		}

		private void SetDataGridPropertiesSettings()
		{
			var tableSttyle = new DataGridTableStyle { MappingName = "ArrayList" };

			// Uses the shorter screen side. For example, 240x320 gives columns of 120 and 80.
			var screenWidth = ScreenHeight > ScreenWidth
				? ScreenWidth
				: ScreenHeight;

			var propName = new DataGridTextBoxColumn
			{
				MappingName = "PropertyNameLocal",
				Width = screenWidth / 2
			};

			var propValue = new DataGridTextBoxColumn
			{
				MappingName = "SelectedPropertyValue",
				Width = screenWidth / 3
			};

			tableSttyle.GridColumnStyles.Add(propName);
			tableSttyle.GridColumnStyles.Add(propValue);
		}

		/// <summary>
		/// The phone grid style and the combo items are set up before any data arrives. The
		/// overlays are added to the grid's own Controls, where cell bounds apply directly.
		/// </summary>
		private void frmPersonalSettings_Load(object sender, EventArgs e)
		{
			SetDataGridPhonesSettings();
			SetComboBoxPhoneTypesValues();
			SetComboBoxPhoneTypesSettings();
			SetTextBoxGridEditorSettings();
			SetComboBoxGenderValues();

			dgrPhones.Controls.Add(cmbPhoneTypes);
			dgrPhones.Controls.Add(txtGridEditor);

			SetDataGridPropertiesSettings();
			SetDataGridTariffsSettings();

			SetComboBoxTimeMeasureUnitsSettings();
			SetComboBoxTimeMeasureUnits();

			// Reflection collects every non-public instance field of the grid that holds a
			// VScrollBar. Hooking their ValueChanged keeps the overlays over their cell while the
			// grid scrolls.
			var fieldList = dgrPhones.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (var vscroll in fieldList.Select(@field => @field.GetValue(dgrPhones)).OfType<VScrollBar>())
				vscroll.ValueChanged += DataGridPhones_VScroll;
		}

		private void btnChangePassword_Click(object sender, EventArgs e)
		{
			App.Instance.FormStack.Push(typeof(frmChangePassword).FullName, true);
		}

		private void dgrPhones_CurrentCellChanged(object sender, EventArgs e)
		{
			ProcessPhoneGridCells();
		}

		private void txtGridEditor_LostFocus(object sender, EventArgs e)
		{
			txtGridEditor.Visible = false;
		}

		private void cmbPhoneTypes_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Only number cells are written, and only when the text differs from the cell. Save is
		/// then re-evaluated.
		/// </summary>
		private void txtGridEditor_TextChanged(object sender, EventArgs e)
		{
			if (dgrPhones.CurrentCell.ColumnNumber == 0)
			{
				if ((string)dgrPhones[dgrPhones.CurrentCell.RowNumber, dgrPhones.CurrentCell.ColumnNumber] != txtGridEditor.Text)
				{
					dgrPhones[dgrPhones.CurrentCell.RowNumber, dgrPhones.CurrentCell.ColumnNumber] = txtGridEditor.Text;
					btnSavePersonalSettings.Enabled = IsPersonalInfoChanged();
				}
			}
		}

		/// <summary>
		/// Adding is refused while any existing phone has an empty number, which keeps blank rows
		/// to one. Otherwise a default Phone is appended and the grid is rebuilt.
		/// </summary>
		private void btnAddPhone_Click(object sender, EventArgs e)
		{
			if (m_employee == null)
				return;
			var currentPhones = m_employee.Phones ?? new Phone[0];
			var canAddPhone = true;
			foreach (var phone in currentPhones)
			{
				if (!string.IsNullOrEmpty(phone.Number))
					continue;
				canAddPhone = false;
				break;
			}
			if (!canAddPhone)
				return;
			var phones = new List<Phone>(currentPhones) {new Phone()};
			m_employee.Phones = phones.ToArray();
			UpdatePhonesGrid();
		}

		/// <summary>
		/// The event can be raised off the UI thread, so the call is re-posted with BeginInvoke.
		/// The controls are filled with m_isUpdating set, and only then is the form re-enabled.
		/// </summary>
		private void OnPersonalInfoReceived(EmployeeInfo employeeInfo)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new PersonalInfoReceivedEventHandler(OnPersonalInfoReceived), employeeInfo);
			}
			else
			{
				m_isUpdating = true;
				m_employee = employeeInfo;
				UpdateControls();
				m_isUpdating = false;
				DisableWhileLoad(false);
			}
		}

		private void dgrPhones_GotFocus(object sender, EventArgs e)
		{
			ProcessPhoneGridCells();
		}

		/// <summary>
		/// The second IsPersonalInfoChanged call runs after UpdatePersonalInfo has copied the
		/// controls into m_employee. Because both sides now hold the same values, it normally
		/// returns false and the wait cursor is not shown. After a failed save m_employee already
		/// holds the edits, so the retry sends them without a change being seen.
		/// </summary>
		private void btnSavePersonalSettings_Click(object sender, EventArgs e)
		{
			if (m_saveFailed || IsPersonalInfoChanged())
			{
				UpdatePersonalInfo();
				App.Instance.SetPersonalInfo(m_employee);
			}
			if (IsPersonalInfoChanged())
				Cursor.Current = Cursors.WaitCursor;
		}

		private void frmPersonalSettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			UnSubscribeEvents();
		}

		public override void CloseForm()
		{
			UnSubscribeEvents();
			base.CloseForm();
		}

		private void UnSubscribeEvents()
		{
			App.Instance.PersonalInfoReceived -= OnPersonalInfoReceived;
			App.Instance.SimpleCarsReceived -= OnCarsReceived;
			App.Instance.PersonalSettingsSaveComplete -= SavingComplete;
		}

		/// <summary>
		/// Personal info is requested each time the page is shown, so that it is the current
		/// driver's. The form stays disabled until OnPersonalInfoReceived or OnCarsReceived
		/// re-enables it.
		/// </summary>
		private void tabControlForm_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabControlForm.SelectedIndex == 0)
			{
				DisableWhileLoad(true);
				App.Instance.GetPersonalInfo();
			}
		}

		/// <summary>
		/// Disabling the whole form also blocks Save and the tabs while a request is pending.
		/// </summary>
		private void DisableWhileLoad(bool disable)
		{
			Enabled = !disable;
			Cursor.Current = disable ? Cursors.WaitCursor : Cursors.Default;
		}

		/// <summary>
		/// Column widths are two thirds and one fifth of the screen width. For example, 240 gives
		/// 160 and 48.
		/// </summary>
		private void SetDataGridTariffsSettings()
		{
			var width = Screen.PrimaryScreen.Bounds.Width;

			var tableSttyle = new DataGridTableStyle { MappingName = "ArrayList" };

			var paramName = new DataGridTextBoxColumn
			{
				MappingName = "TariffParameterLocalization",
				Width = width * 2 / 3
			};

			var paramValue = new DataGridTextBoxColumn
			{
				MappingName = "Value",
				Width = width / 5
			};

			tableSttyle.GridColumnStyles.Add(paramName);
			tableSttyle.GridColumnStyles.Add(paramValue);
		}

		private void OnTariffSavedReceive(bool result)
		{
			Cursor.Current = Cursors.Default;

			btnSavePersonalSettings.Enabled = !result;
			App.Instance.ShowMessageBox(result ? Strings.StrTariffSettingsSavedOk : Strings.StrTariffSettingsSavedFail, Strings.StrCarProperties);
		}

		/// <summary>
		/// One item per TimeMeasureUnit value, labelled with the string found under "str" plus the
		/// value's name.
		/// </summary>
		private void SetComboBoxTimeMeasureUnits()
		{
			cmbTimeUnits.Items.Clear();

			foreach (TimeMeasureUnit timeMeasureUnit in EnumEx.GetValues(typeof(TimeMeasureUnit)))
			{
				cmbTimeUnits.Items.Add(new TimeMeasureUnitItem(timeMeasureUnit,
															   Strings.Get("str" + timeMeasureUnit)));
			}
		}

		private void SetComboBoxTimeMeasureUnitsSettings()
		{
			cmbTimeUnits.Name = "cmbTimeUnits";
			cmbTimeUnits.Visible = false;
			cmbTimeUnits.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		/// <summary>
		/// Each visible overlay is moved back to the bounds of the cell stored in its Tag. The
		/// combo also takes that cell's current text.
		/// </summary>
		private void DataGridPhones_VScroll(object sender, EventArgs e)
		{
			if (cmbPhoneTypes.Visible)
			{
				var cell = (DataGridCell)cmbPhoneTypes.Tag;
				cmbPhoneTypes.Text = dgrPhones[cell.RowNumber, cell.ColumnNumber].ToString();
				cmbPhoneTypes.Width = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Width;
				cmbPhoneTypes.Left = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Left;
				cmbPhoneTypes.Top = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Top;
			}

			if (txtGridEditor.Visible)
			{
				var cell = (DataGridCell)txtGridEditor.Tag;
				txtGridEditor.Width = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Width;
				txtGridEditor.Left = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Left;
				txtGridEditor.Top = dgrPhones.GetCellBounds(cell.RowNumber, cell.ColumnNumber).Top;
			}
		}

		/// <summary>
		/// Shared by the login, surname, first name and nickname boxes.
		/// </summary>
		private void txtLogin_TextChanged(object sender, EventArgs e)
		{
			btnSavePersonalSettings.Enabled = IsPersonalInfoChanged();
		}

		private void cmbGender_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnSavePersonalSettings.Enabled = IsPersonalInfoChanged();
		}

		/// <summary>
		/// Checks stop at the first difference: the four text fields first, then gender (only when
		/// m_employee has one), then the phones. Each stored phone must find a grid row with an
		/// equal number and the same type. For example, stored ("123", Home) against a grid row
		/// ("123", Work) reports a change. Any exception, such as from a null field, is logged and
		/// counts as no change.
		/// </summary>
		private bool IsPersonalInfoChanged()
		{
			if (m_employee == null)
				return false;
			try
			{
				if (!txtLogin.Text.Equals(m_employee.Login))
					return true;
				if (!txtFirstName.Text.Equals(m_employee.FirstName))
					return true;
				if (!txtSecondName.Text.Equals(m_employee.SecondName))
					return true;
				if (!txtNickName.Text.Equals(m_employee.NickName))
					return true;

				if (m_employee.Gender.HasValue)
				{
					if (m_employee.Gender.Value && cmbGender.SelectedIndex == 1)
						return true;
					if (!m_employee.Gender.Value && cmbGender.SelectedIndex == 0)
						return true;
				}

				if (dgrPhones.DataSource == null)
					return false;
				var items = (ArrayList)dgrPhones.DataSource;
				// A different row count is a change, even when the extra row is blank.
				if (items.Count != m_employee.Phones.Length)
					return true;

				foreach (var employeePhone in m_employee.Phones)
				{
					var isMatched = false;
					foreach (PhoneDataGridItem item in items)
					{
						if (!employeePhone.Number.Equals(item.PhoneNumber))
							continue;
						if (employeePhone.Type != item.Type)
							return true;
						isMatched = true;
						break;
					}
					if (!isMatched)
						return true;
				}
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
			return false;
		}
	}
}
