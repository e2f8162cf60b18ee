/*
 * Registration screen where the driver enters a phone number. RealignControls lays out the
 * message, phone label, box, register button and authentication link from the app's border offset,
 * in one of two arrangements chosen by the form's shape. UpdateData enables the phone box and
 * button only while the server is connected. Registering disables the form and passes the phone
 * text to the app, and the link closes this form and pushes the user selection form. Input panel
 * changes resize the hidden scroll panel and scroll the phone box into view.
 */
using Microsoft.WindowsCE.Forms;
using SyteZa.Windows.Forms;
using Mitevo.Common.Diagnostics;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	public class frmRegistration : StackableForm
	{
		private Panel panelScroll;

		private System.Windows.Forms.LinkLabel lblGotoAuthenticationLink;

		private Label labelMessage;

		private MainMenu mainMenuRegistration;

		private Label labelPhone;

		private TextBox textBoxPhone;

		private ImageButton buttonRegister;

		private InputPanel Sip;

		/// <summary>
		/// Sip is created in this container, so disposing the container in Dispose also releases
		/// it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmRegistration()
		{
			InitializeComponent();
			// The scroll panel holds none of the controls: shown, it only covered the screen and,
			// anchored under the soft-key strip, grew past it and scrolled the form.
			panelScroll.Visible = false;
			Strings.Translate(this, "AppName");
		}

		public override void OnColorThemeChanged(object sender)
		{
		}

		public override void RealignControls()
		{
			int borderOffset = App.Instance.BorderOffset;
			int statusBarHeight = App.Instance.StatusBarHeight;
			// Offset that vertically centres the shorter phone label on the text box. For example,
			// a 23 px box and an 18 px label give (23 - 18) / 2 = 2, since integer division drops
			// the half pixel.
			int labelOffset = (textBoxPhone.Height - labelPhone.Height) / 2;
			int width = base.Width;
			int height = base.Height;
			// Portrait stacks the text box and the button right-aligned under a taller message.
			// Landscape puts label, box and button on one row under a shorter message.
			if (height > width)
			{
				labelMessage.Bounds = new System.Drawing.Rectangle(borderOffset, borderOffset, width - 2 * borderOffset, 17 * borderOffset);
				labelPhone.Location = new System.Drawing.Point(2 * borderOffset, labelMessage.Bottom + borderOffset + labelOffset);
				// The box is right-aligned: a 240 px width, a 4 px offset and a 107 px box give x
				// = 240 - 8 - 107 = 125.
				textBoxPhone.Location = new System.Drawing.Point(base.Width - 2 * borderOffset - textBoxPhone.Width, labelMessage.Bottom + borderOffset);
				// The button copies the box's width and height, replacing the designer's 148 x 30.
				buttonRegister.Bounds = new System.Drawing.Rectangle(base.Width - 2 * borderOffset - textBoxPhone.Width, textBoxPhone.Bottom + borderOffset, textBoxPhone.Width, textBoxPhone.Height);
				// The link sits 6 offsets above the status bar so it stays visible whatever the
				// form height.
				lblGotoAuthenticationLink.Bounds = new System.Drawing.Rectangle(borderOffset, height - statusBarHeight - 6 * borderOffset, width - 2 * borderOffset, 5 * borderOffset);
			}
			else
			{
				labelMessage.Bounds = new System.Drawing.Rectangle(borderOffset, borderOffset, width - 2 * borderOffset, 12 * borderOffset);
				labelPhone.Location = new System.Drawing.Point(borderOffset, labelMessage.Bottom + borderOffset + labelOffset);
				// Each landscape control is placed from the previous one's right edge, so this
				// order of assignments must hold.
				textBoxPhone.Location = new System.Drawing.Point(labelPhone.Right + borderOffset, labelMessage.Bottom + borderOffset);
				buttonRegister.Bounds = new System.Drawing.Rectangle(textBoxPhone.Right + 2 * borderOffset, labelMessage.Bottom + borderOffset, textBoxPhone.Width, textBoxPhone.Height);
				lblGotoAuthenticationLink.Bounds = new System.Drawing.Rectangle(borderOffset, height - statusBarHeight - 6 * borderOffset, width - 2 * borderOffset, 5 * borderOffset);
			}
		}

		public override void UpdateData()
		{
			// Both controls follow the connection state each time UpdateData runs.
			textBoxPhone.Enabled = App.Instance.IsServerConnected;
			buttonRegister.Enabled = App.Instance.IsServerConnected;
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			// Only emptiness is checked here; the phone text goes to RegisterDriver as typed.
			if (!string.IsNullOrEmpty(textBoxPhone.Text))
			{
				// The wait cursor is not reset in this method.
				Cursor.Current = Cursors.WaitCursor;
				// The form is disabled while registration runs, and this method never re-enables
				// it.
				Enabled = false;
				App.Instance.RegisterDriver(textBoxPhone.Text);
			}
			else
			{
				App.Instance.ShowMessageBox("Для регистрации укажите, пожалуйста, Ваш телефон", "Регистрация");
			}
		}

		private void lblGotoAuthenticationLink_Click(object sender, System.EventArgs e)
		{
			// The form closes before the user selection form is pushed onto the stack.
			CloseForm();
			App.Instance.FormStack.Push(typeof(frmUserSelection).FullName, true);
		}

		private void Sip_EnabledChanged(object sender, System.EventArgs e)
		{
			if (Sip.Enabled)
			{
				// Shrinking by the input panel height keeps the phone box above the keyboard. The
				// else branch must add back exactly the same amount.
				panelScroll.Height -= Sip.Bounds.Height;
				// The scroll position is set to the phone box's location before the box takes
				// focus.
				panelScroll.AutoScrollPosition = textBoxPhone.Location;
				textBoxPhone.Focus();
			}
			else
			{
				panelScroll.Height += Sip.Bounds.Height;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			panelScroll = new System.Windows.Forms.Panel();
			lblGotoAuthenticationLink = new System.Windows.Forms.LinkLabel();
			labelMessage = new System.Windows.Forms.Label();
			mainMenuRegistration = new System.Windows.Forms.MainMenu();
			labelPhone = new System.Windows.Forms.Label();
			textBoxPhone = new System.Windows.Forms.TextBox();
			buttonRegister = new SyteZa.Windows.Forms.ImageButton();
			Sip = new Microsoft.WindowsCE.Forms.InputPanel(components);
			SuspendLayout();
			panelScroll.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			panelScroll.AutoScroll = true;
			panelScroll.Location = new System.Drawing.Point(4, 3);
			panelScroll.Name = "panelScroll";
			panelScroll.Size = new System.Drawing.Size(235, 262);
			lblGotoAuthenticationLink.Location = new System.Drawing.Point(12, 217);
			lblGotoAuthenticationLink.Name = "lblGotoAuthenticationLink";
			lblGotoAuthenticationLink.Size = new System.Drawing.Size(216, 35);
			lblGotoAuthenticationLink.TabIndex = 8;
			lblGotoAuthenticationLink.Tag = "lblGotoAuthenticationLink";
			lblGotoAuthenticationLink.Text = "lblGotoAuthenticationLink";
			lblGotoAuthenticationLink.Click += new System.EventHandler(lblGotoAuthenticationLink_Click);
			labelMessage.Location = new System.Drawing.Point(12, 16);
			labelMessage.Name = "labelMessage";
			labelMessage.Size = new System.Drawing.Size(216, 104);
			labelMessage.Tag = "labelMessage";
			labelMessage.Text = "Укажите ваш телефон:";
			labelPhone.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
			labelPhone.Location = new System.Drawing.Point(12, 120);
			labelPhone.Name = "labelPhone";
			labelPhone.Size = new System.Drawing.Size(64, 18);
			labelPhone.Tag = "labelPhone";
			labelPhone.Text = "Телефон:";
			textBoxPhone.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
			textBoxPhone.Location = new System.Drawing.Point(121, 123);
			textBoxPhone.Name = "textBoxPhone";
			textBoxPhone.Size = new System.Drawing.Size(107, 23);
			textBoxPhone.TabIndex = 6;
			buttonRegister.BackColor = System.Drawing.SystemColors.AppWorkspace;
			buttonRegister.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
			buttonRegister.Location = new System.Drawing.Point(80, 152);
			buttonRegister.Name = "buttonRegister";
			buttonRegister.Size = new System.Drawing.Size(148, 30);
			buttonRegister.TabIndex = 7;
			buttonRegister.Tag = "buttonRegister";
			buttonRegister.Text = "Регистрация";
			buttonRegister.Click += new System.EventHandler(buttonRegister_Click);
			Sip.EnabledChanged += new System.EventHandler(Sip_EnabledChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new System.Drawing.Size(240, 268);
			base.Controls.Add(lblGotoAuthenticationLink);
			base.Controls.Add(labelMessage);
			base.Controls.Add(labelPhone);
			base.Controls.Add(textBoxPhone);
			base.Controls.Add(buttonRegister);
			base.Controls.Add(panelScroll);
			base.KeyPreview = true;
			base.Menu = mainMenuRegistration;
			base.Name = "frmRegistration";
			Text = "frmRegistration";
			ResumeLayout(false);
		}
	}
}
