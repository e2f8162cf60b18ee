/*
 * Shows a borderless call dialog with a phone number box, a call button and a cancel button, and
 * places the call through App.Instance.CallPhone. The constructor builds the controls, clears the
 * menu, passes the form to Strings.Translate and fills the box with the given number. It then
 * calls RealignControls, which lays the controls out against the form's Width and sets its Height
 * to fit them. The number box's focus handlers and a tap on the form switch the input panel SIP on
 * and off. OnPaintBackground draws the Info-coloured background with a black frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
	public class FrmCall : System.Windows.Forms.Form
	{
		/// <summary>
		/// InitializeComponent assigns this menu to Menu, but the constructor and
		/// txtPhoneNumber_GotFocus both set Menu back to null.
		/// </summary>
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.Label labelCustomerPhone;
        private System.Windows.Forms.TextBox txtPhoneNumber;
        private MenuButton btnCall;
        private MenuButton btnCancel;
        /// <summary>
        /// Created with the components container, so Dispose releases it through
        /// components.Dispose.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel SIP;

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


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCall));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.labelCustomerPhone = new System.Windows.Forms.Label();
            this.txtPhoneNumber = new System.Windows.Forms.TextBox();
            this.btnCancel = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.btnCall = new MiteVo.DRABETRO.DriverClient.Controls.MenuButton();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.SuspendLayout();
            // 
            // labelCustomerPhone
            // 
            this.labelCustomerPhone.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelCustomerPhone.Location = new System.Drawing.Point(66, 57);
            this.labelCustomerPhone.Name = "labelCustomerPhone";
            this.labelCustomerPhone.Size = new System.Drawing.Size(100, 20);
            this.labelCustomerPhone.Tag = "labelCustomerPhone";
            this.labelCustomerPhone.Text = "Номер клиента:";
            this.labelCustomerPhone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtPhoneNumber
            // 
            this.txtPhoneNumber.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.txtPhoneNumber.Location = new System.Drawing.Point(66, 80);
            this.txtPhoneNumber.Name = "txtPhoneNumber";
            this.txtPhoneNumber.Size = new System.Drawing.Size(100, 29);
            this.txtPhoneNumber.TabIndex = 1;
            this.txtPhoneNumber.GotFocus += new System.EventHandler(this.txtPhoneNumber_GotFocus);
            this.txtPhoneNumber.LostFocus += new System.EventHandler(this.txtPhoneNumber_LostFocus);
            // 
            // btnCancel
            // 
            this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new System.Drawing.Point(136, 141);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.NormalColor = System.Drawing.Color.Gainsboro;
            this.btnCancel.PressedColor = System.Drawing.Color.DarkGray;
            this.btnCancel.Size = new System.Drawing.Size(68, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Tag = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCall
            // 
            this.btnCall.Image = ((System.Drawing.Image)(resources.GetObject("btnCall.Image")));
            this.btnCall.Location = new System.Drawing.Point(21, 141);
            this.btnCall.Name = "btnCall";
            this.btnCall.NormalColor = System.Drawing.Color.Gainsboro;
            this.btnCall.PressedColor = System.Drawing.Color.DarkGray;
            this.btnCall.Size = new System.Drawing.Size(68, 32);
            this.btnCall.TabIndex = 2;
            this.btnCall.Tag = "btnCall";
            this.btnCall.Click += new System.EventHandler(this.btnCall_Click);
            // 
            // FrmCall
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCall);
            this.Controls.Add(this.txtPhoneNumber);
            this.Controls.Add(this.labelCustomerPhone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Menu = this.mainMenu;
            this.Name = "FrmCall";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FrmCall";
            this.Click += new System.EventHandler(this.FrmCall_Click);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

		public FrmCall( string phoneNumber )
		{
			InitializeComponent();
            // Clears the mainMenu that InitializeComponent assigned just before.
            this.Menu = null;
            Strings.Translate(this, "AppName");
            // btnCall_Click reads the number back from the box, so any edits the user makes are
            // what gets passed to CallPhone.
            this.txtPhoneNumber.Text = phoneNumber;
            // The call button takes focus instead of the text box, whose GotFocus handler would
            // enable the input panel.
            this.btnCall.Focus();
            RealignControls();
		}

        public void RealignControls()
        {
            // If layout fails, the error is logged and the remaining designer bounds stay as they
            // were.
            try
            {
                this.labelCustomerPhone.BackColor = SystemColors.Info;
                int cBorderOffset = App.Instance.BorderOffset;
                // For example, Width 240 and offset 4 place the label at x 4 with width 232, and
                // the text box below repeats this after a gap of two offsets.
                this.labelCustomerPhone.Bounds = new Rectangle(cBorderOffset, cBorderOffset, this.Width - 2 * cBorderOffset, labelCustomerPhone.Height);
                this.txtPhoneNumber.Bounds = new Rectangle(cBorderOffset, this.labelCustomerPhone.Bottom + 2 * cBorderOffset, this.Width - 2 * cBorderOffset, txtPhoneNumber.Height);

                // At scale 1 the buttons are 80 pixels high, and at scale 2 they are 160.
                int cButtonHeight = (int)(80 * AppInstance.ScreenScale);
                // The width is split between two buttons with three offsets around them. For
                // example, width 240 and offset 4 give 114 each.
                int cButtonWidth = (this.Width - 3 * cBorderOffset) / 2;
                this.btnCall.ImageScale = this.btnCancel.ImageScale = AppInstance.ScreenScale;
                this.btnCall.Bounds = new Rectangle(cBorderOffset, txtPhoneNumber.Bottom + 2 * cBorderOffset, cButtonWidth, cButtonHeight);
                // Cancel starts one offset right of Call. Because the integer division rounds the
                // button width down, at least one offset is left at the right edge.
                this.btnCancel.Bounds = new Rectangle(btnCall.Right + cBorderOffset, txtPhoneNumber.Bottom + 2 * cBorderOffset, cButtonWidth, cButtonHeight);

                // The six offsets are one above the label, two before the text box, two before the
                // buttons and one below them.
                this.Height = cButtonHeight + txtPhoneNumber.Height + labelCustomerPhone.Height + cBorderOffset * 6;
            }
            catch (Exception e)
            {
                ApplicationLog.LogException(e);
            }
        }

        private void btnCall_Click( object sender, EventArgs e)
        {
            // A null or empty number shows a message and leaves the dialog open.
            if (string.IsNullOrEmpty(txtPhoneNumber.Text))
            {
                App.Instance.ShowMessageBox(Strings.StrPhoneNumberIsEmpty, Strings.StrInformation);
            }
            else
            {
                try
                {
                    // The dialog closes only if CallPhone returns. On an exception it stays open
                    // and the error is logged.
                    App.Instance.CallPhone(txtPhoneNumber.Text, false);
                    this.Close();
                }
                catch (Exception Ex)
                {
                    Mitevo.Common.Diagnostics.ApplicationLog.LogException(Ex);
                }
            }
        }

        private void btnCancel_Click( object sender, EventArgs e )
        {
            // Only Cancel sets DialogResult, and a completed call closes without one.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Tapping the background hides the input panel.
        /// </summary>
        private void FrmCall_Click(object sender, EventArgs e)
        {
            this.SIP.Enabled = false;
        }

        private void txtPhoneNumber_GotFocus(object sender, EventArgs e)
        {
            // The menu is cleared again each time the box gains focus, together with enabling the
            // input panel.
            this.Menu = null;
            this.SIP.Enabled = true;
        }

        private void txtPhoneNumber_LostFocus(object sender, EventArgs e)
        {
            this.SIP.Enabled = false;
        }

		protected override void OnPaintBackground( PaintEventArgs e )
		{
            e.Graphics.FillRectangle(new SolidBrush(SystemColors.Info), this.ClientRectangle);
            // One pixel is subtracted so the right and bottom border lines fall inside the client
            // area.
            Rectangle rect = new Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
            // Drawn after the fill, so the frame lies on top of the background colour.
            e.Graphics.DrawRectangle(new Pen(Color.Black), rect);
		}
	}
}
