using Microsoft.WindowsCE.Forms;
using System;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Login of a driver who is not in the server's list: login and password go to the server,
	/// whose answer (DriverIdReceived) moves the driver selection on to the car. The link opens the
	/// password recovery.
	/// </summary>
	public class frmAuthentication : StackableForm
	{
		private System.ComponentModel.IContainer components;

		private Label labelLogin;

		private TextBox txtLogin;

		private Label labelPassword;

		private TextBox txtPassword;

		private MenuButton buttonLogIn;

		private System.Windows.Forms.LinkLabel lblRecoverPasswordLink;

		private InputPanel SIP;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelLogin = new System.Windows.Forms.Label();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.buttonLogIn = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
			this.lblRecoverPasswordLink = new System.Windows.Forms.LinkLabel();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			base.SuspendLayout();
			this.labelLogin.Location = new System.Drawing.Point(24, 16);
			this.labelLogin.Name = "labelLogin";
			this.labelLogin.Size = new System.Drawing.Size(192, 20);
			this.labelLogin.Tag = "labelLogin";
			this.labelLogin.Text = "Имя пользователя:";
			this.txtLogin.Location = new System.Drawing.Point(24, 39);
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(192, 23);
			this.txtLogin.TabIndex = 0;
			this.txtLogin.GotFocus += delegate(object sender, System.EventArgs e) { this.SIP.Enabled = true; };
			this.labelPassword.Location = new System.Drawing.Point(24, 72);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(192, 20);
			this.labelPassword.Tag = "labelPassword";
			this.labelPassword.Text = "Пароль:";
			this.txtPassword.Location = new System.Drawing.Point(24, 95);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(192, 23);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.GotFocus += delegate(object sender, System.EventArgs e) { this.SIP.Enabled = true; };
			this.buttonLogIn.Location = new System.Drawing.Point(67, 136);
			this.buttonLogIn.Name = "buttonLogIn";
			this.buttonLogIn.NormalColor = System.Drawing.Color.Gainsboro;
			this.buttonLogIn.PressedColor = System.Drawing.Color.DarkGray;
			this.buttonLogIn.Size = new System.Drawing.Size(103, 37);
			this.buttonLogIn.TabIndex = 2;
			this.buttonLogIn.Tag = "buttonLogIn";
			this.buttonLogIn.Text = "Вход";
			this.buttonLogIn.Click += new System.EventHandler(buttonLogIn_Click);
			this.lblRecoverPasswordLink.Location = new System.Drawing.Point(24, 200);
			this.lblRecoverPasswordLink.Name = "lblRecoverPasswordLink";
			this.lblRecoverPasswordLink.Size = new System.Drawing.Size(192, 35);
			this.lblRecoverPasswordLink.TabIndex = 3;
			this.lblRecoverPasswordLink.Tag = "lblRecoverPasswordLink";
			this.lblRecoverPasswordLink.Text = "Забыли пароль?";
			this.lblRecoverPasswordLink.Click += new System.EventHandler(lblRecoverPasswordLink_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new System.Drawing.Size(240, 268);
			base.ControlBox = false;
			base.Controls.Add(this.lblRecoverPasswordLink);
			base.Controls.Add(this.buttonLogIn);
			base.Controls.Add(this.txtPassword);
			base.Controls.Add(this.labelPassword);
			base.Controls.Add(this.txtLogin);
			base.Controls.Add(this.labelLogin);
			base.Name = "frmAuthentication";
			this.Text = "frmAuthentication";
			base.MouseUp += new System.Windows.Forms.MouseEventHandler(frmAuthentication_MouseUp);
			base.ResumeLayout(false);
		}

		public frmAuthentication()
		{
			this.components = null;
			InitializeComponent();
			this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
			base.WindowState = System.Windows.Forms.FormWindowState.Normal;
			Strings.Translate(this, "AppName");
			this.buttonLogIn.ImageScale = AppInstance.ScreenScale;
		}

		public override void RealignControls()
		{
			int borderOffset = App.Instance.BorderOffset;
			int width = base.Width - 4 * borderOffset;
			this.labelLogin.Bounds = new System.Drawing.Rectangle(2 * borderOffset, 2 * borderOffset, width, this.labelLogin.Height);
			this.txtLogin.Bounds = new System.Drawing.Rectangle(2 * borderOffset, this.labelLogin.Bottom + borderOffset, width, this.txtLogin.Height);
			this.labelPassword.Bounds = new System.Drawing.Rectangle(2 * borderOffset, this.txtLogin.Bottom + 2 * borderOffset, width, this.labelPassword.Height);
			this.txtPassword.Bounds = new System.Drawing.Rectangle(2 * borderOffset, this.labelPassword.Bottom + borderOffset, width, this.txtPassword.Height);
			this.buttonLogIn.Bounds = new System.Drawing.Rectangle(base.Width / 4, this.txtPassword.Bottom + 3 * borderOffset, base.Width / 2, (int)(80f * AppInstance.ScreenScale));
			this.lblRecoverPasswordLink.Bounds = new System.Drawing.Rectangle(2 * borderOffset, this.buttonLogIn.Bottom + 3 * borderOffset, width, this.lblRecoverPasswordLink.Height);
		}

		public override void UpdateData()
		{
			this.txtPassword.Text = string.Empty;
			this.buttonLogIn.Enabled = App.Instance.IsServerConnected;
		}

		/// <summary>
		/// Settings is always offered, and Connect while the server is not connected.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<MenuButtonInfo> GetMenuItems()
		{
			var list = new System.Collections.Generic.List<MenuButtonInfo>
			{
				new MenuButtonInfo { Image = Images.Options, Command = MenuCommands.GoToSettings, Text = Strings.StrSettingsInfo }
			};
			if (!App.Instance.IsServerConnected)
				list.Add(new MenuButtonInfo { Image = Images.ConnectToServer, Command = MenuCommands.ConnectToServer, Text = Strings.StrConnect });
			return list;
		}

		private void buttonLogIn_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Both fields are needed; the form stays open until the request is sent.
				if (string.IsNullOrEmpty(this.txtLogin.Text) || string.IsNullOrEmpty(this.txtPassword.Text))
				{
					App.Instance.ShowMessageBox(Strings.MsgSpecifyLoginAndPassword, Strings.StrAuthentication);
				}
				else
				{
					App.Instance.AddDriverToDevice(this.txtLogin.Text, this.txtPassword.Text);
					base.Close();
				}
			}
			catch (System.Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
		}

		private void lblRecoverPasswordLink_Click(object sender, System.EventArgs e)
		{
			App.Instance.FormStack.Push(typeof(FrmRecoveryPassword).FullName, true);
		}

		private void frmAuthentication_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A tap on the form beside the text boxes hides the input panel (a tap in a box goes to
			// the box, which shows the panel when it takes the focus).
			this.SIP.Enabled = this.txtLogin.Bounds.Contains(e.X, e.Y) || this.txtPassword.Bounds.Contains(e.X, e.Y);
		}
	}
}
