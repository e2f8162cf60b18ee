/*
 * Shows a prompt, a name box and a button that send a password recovery request for the entered
 * user name. The constructor builds the controls, sizes the form to the screen and removes the
 * designer menu, while RealignControls stacks caption, box and button from the current form size.
 * GetMenuItems offers a settings entry plus either a login or a connect entry, depending on
 * whether the server is connected. The soft input panel is turned on when the name box takes focus
 * and is set again on each tap of the form.
 */
using Microsoft.WindowsCE.Forms;
using System;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	public class FrmRecoveryPassword : StackableForm
	{
		private System.ComponentModel.IContainer components;

		private MainMenu mainMenu1;

		private MiteVo.DRABETRO.DriverClient.Controls.MenuButton btnRecover;

		private TextBox txtDriverName;

		private Label lblRecoveryCaption;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRecoveryPassword));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.btnRecover = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
			this.txtDriverName = new System.Windows.Forms.TextBox();
			this.lblRecoveryCaption = new System.Windows.Forms.Label();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			base.SuspendLayout();
			this.btnRecover.Image = (System.Drawing.Image)resources.GetObject("btnRecover.Image");
			this.btnRecover.ImageDisabled = (System.Drawing.Image)resources.GetObject("btnRecover.ImageDisabled");
			this.btnRecover.Location = new System.Drawing.Point(67, 182);
			this.btnRecover.Name = "btnRecover";
			this.btnRecover.NormalColor = System.Drawing.Color.Gainsboro;
			this.btnRecover.PressedColor = System.Drawing.Color.DarkGray;
			this.btnRecover.Size = new System.Drawing.Size(103, 37);
			this.btnRecover.TabIndex = 0;
			this.btnRecover.Tag = "btnRecover";
			this.btnRecover.Text = "Восстановить";
			this.btnRecover.Click += new System.EventHandler(btnRecover_Click);
			this.txtDriverName.Location = new System.Drawing.Point(67, 117);
			this.txtDriverName.Name = "txtDriverName";
			this.txtDriverName.Size = new System.Drawing.Size(100, 23);
			this.txtDriverName.TabIndex = 1;
			this.txtDriverName.GotFocus += delegate(object sender, System.EventArgs e) { this.SIP.Enabled = true; };
			this.lblRecoveryCaption.Location = new System.Drawing.Point(24, 16);
			this.lblRecoveryCaption.Name = "lblRecoveryCaption";
			this.lblRecoveryCaption.Size = new System.Drawing.Size(204, 81);
			this.lblRecoveryCaption.Tag = "lblRecoveryCaption";
			this.lblRecoveryCaption.Text = "Введите имя пользователя для восстановления пароля:";
			this.lblRecoveryCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new System.Drawing.Size(240, 268);
			base.ControlBox = false;
			base.Controls.Add(this.lblRecoveryCaption);
			base.Controls.Add(this.txtDriverName);
			base.Controls.Add(this.btnRecover);
			base.Menu = this.mainMenu1;
			base.Name = "FrmRecoveryPassword";
			this.Text = "FrmRecoveryPassword";
			base.MouseUp += new System.Windows.Forms.MouseEventHandler(FrmRecoveryPassword_MouseUp);
			base.ResumeLayout(false);
		}

		public FrmRecoveryPassword()
		{
			// InitializeComponent replaces this null with a new container that owns the input
			// panel, which Dispose later frees.
			this.components = null;
			InitializeComponent();
			// Sizing to the full screen bounds overrides the designer's 240 by 268 client size.
			this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
			base.WindowState = System.Windows.Forms.FormWindowState.Normal;
			this.Menu = null;
			Strings.Translate(this, "AppName");
			this.btnRecover.ImageScale = AppInstance.ScreenScale;
		}

		public override void RealignControls()
		{
			int borderOffset = App.Instance.BorderOffset;
			// The caption first gets the full inner width and half the form height as a measuring
			// area, then shrinks to the measured text height plus 15.
			this.lblRecoveryCaption.Bounds = new System.Drawing.Rectangle(borderOffset, borderOffset, base.Width - 2 * borderOffset, base.Height / 2);
			System.Drawing.Size stringSize = MiteVo.DRABETRO.DriverClient.Tools.StringMeasureUtils.GetStringSize(base.CreateGraphics(), this.lblRecoveryCaption.Text, this.lblRecoveryCaption.Bounds, false);
			this.lblRecoveryCaption.Height = stringSize.Height + 15;
			// With a width of 240, the box and button start at x 60 and are 120 wide, centred
			// under the caption.
			this.txtDriverName.Bounds = new System.Drawing.Rectangle(base.Width / 4, this.lblRecoveryCaption.Bottom + borderOffset, base.Width / 2, this.txtDriverName.Height);
			this.btnRecover.Bounds = new System.Drawing.Rectangle(base.Width / 4, this.txtDriverName.Bottom + 3 * borderOffset, base.Width / 2, (int)(80f * AppInstance.ScreenScale));
		}

		protected override System.Collections.Generic.IEnumerable<MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo> GetMenuItems()
		{
			try
			{
				System.Collections.Generic.List<MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo> list = new System.Collections.Generic.List<MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo>
				{
					new MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo
					{
						Image = Images.Options,
						Command = MiteVo.DRABETRO.DriverClient.Controls.MenuCommands.GoToSettings,
						Text = Strings.StrSettingsInfo
					}
				};
				// The second entry depends on the connection state at the time the items are
				// built.
				if (App.Instance.IsServerConnected)
				{
					list.Add(new MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo
					{
						Image = Images.LogIn,
						Command = MiteVo.DRABETRO.DriverClient.Controls.MenuCommands.GoToLogin,
						Text = Strings.StrLogIn
					});
				}
				else
				{
					list.Add(new MiteVo.DRABETRO.DriverClient.Controls.MenuButtonInfo
					{
						Image = Images.ConnectToServer,
						Command = MiteVo.DRABETRO.DriverClient.Controls.MenuCommands.ConnectToServer,
						Text = Strings.StrConnect
					});
				}
				return list;
			}
			catch (System.Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
			// Reached only when building the list threw, so the base items stand in.
			return base.GetMenuItems();
		}

		private void btnRecover_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A null or empty name only shows a message and leaves the form open.
				if (string.IsNullOrEmpty(this.txtDriverName.Text))
				{
					System.Windows.Forms.MessageBox.Show(Strings.MsgSpecifyLogin, Strings.StrInformation);
				}
				else
				{
					App.Instance.SendRecoverPassword(this.txtDriverName.Text);
					// The form closes only if the send returns without throwing; otherwise the
					// error is logged and the form stays open.
					base.Close();
				}
			}
			catch (System.Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
		}

		private void FrmRecoveryPassword_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A tap on the form beside the name box hides the input panel; a tap in the box goes to
			// the box, which shows the panel when it takes the focus.
			this.SIP.Enabled = this.txtDriverName.Bounds.Contains(e.X, e.Y);
		}
	}
}
