using Microsoft.WindowsCE.Forms;
using System;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Car number typed by hand when the car is not in the driver's list: the number goes to the
	/// server, whose answer (CarIdReceived) goes on to the authentication.
	/// </summary>
	public class frmCarNumber : StackableForm
	{
		private System.ComponentModel.IContainer components;

		private Label labelCarNumber;

		private TextBox txtCarNumber;

		private MenuButton buttonOk;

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
			this.labelCarNumber = new System.Windows.Forms.Label();
			this.txtCarNumber = new System.Windows.Forms.TextBox();
			this.buttonOk = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			base.SuspendLayout();
			this.labelCarNumber.Location = new System.Drawing.Point(24, 16);
			this.labelCarNumber.Name = "labelCarNumber";
			this.labelCarNumber.Size = new System.Drawing.Size(192, 40);
			this.labelCarNumber.Tag = "labelCarNumber";
			this.labelCarNumber.Text = "Укажите номер машины:";
			this.labelCarNumber.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.txtCarNumber.Location = new System.Drawing.Point(67, 64);
			this.txtCarNumber.Name = "txtCarNumber";
			this.txtCarNumber.Size = new System.Drawing.Size(100, 23);
			this.txtCarNumber.TabIndex = 0;
			this.txtCarNumber.GotFocus += delegate(object sender, System.EventArgs e) { this.SIP.Enabled = true; };
			this.buttonOk.Location = new System.Drawing.Point(67, 110);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.NormalColor = System.Drawing.Color.Gainsboro;
			this.buttonOk.PressedColor = System.Drawing.Color.DarkGray;
			this.buttonOk.Size = new System.Drawing.Size(103, 37);
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Tag = "buttonCarNumberOk";
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(buttonOk_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new System.Drawing.Size(240, 268);
			base.ControlBox = false;
			base.Controls.Add(this.buttonOk);
			base.Controls.Add(this.txtCarNumber);
			base.Controls.Add(this.labelCarNumber);
			base.Name = "frmCarNumber";
			this.Text = "frmCarNumber";
			base.MouseUp += new System.Windows.Forms.MouseEventHandler(frmCarNumber_MouseUp);
			base.ResumeLayout(false);
		}

		public frmCarNumber()
		{
			this.components = null;
			InitializeComponent();
			this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
			base.WindowState = System.Windows.Forms.FormWindowState.Normal;
			Strings.Translate(this, "AppName");
			this.buttonOk.ImageScale = AppInstance.ScreenScale;
		}

		public override void RealignControls()
		{
			int borderOffset = App.Instance.BorderOffset;
			this.labelCarNumber.Bounds = new System.Drawing.Rectangle(2 * borderOffset, 2 * borderOffset, base.Width - 4 * borderOffset, this.labelCarNumber.Height);
			this.txtCarNumber.Bounds = new System.Drawing.Rectangle(base.Width / 4, this.labelCarNumber.Bottom + borderOffset, base.Width / 2, this.txtCarNumber.Height);
			this.buttonOk.Bounds = new System.Drawing.Rectangle(base.Width / 4, this.txtCarNumber.Bottom + 3 * borderOffset, base.Width / 2, (int)(80f * AppInstance.ScreenScale));
		}

		public override void UpdateData()
		{
			this.txtCarNumber.Text = App.Instance.CarNumber;
			this.buttonOk.Enabled = App.Instance.IsServerConnected;
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				string number = this.txtCarNumber.Text.Trim();
				if (number.Length == 0)
				{
					App.Instance.ShowMessageBox(Strings.MsgSpecifyCarNumber, Strings.StrCarNumber);
				}
				else
				{
					App.Instance.AddCarToDriver(number);
					base.Close();
				}
			}
			catch (System.Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
		}

		private void frmCarNumber_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.SIP.Enabled = this.txtCarNumber.Bounds.Contains(e.X, e.Y);
		}
	}
}
