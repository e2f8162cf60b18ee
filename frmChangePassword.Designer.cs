namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmChangePassword
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.lblOldPassword = new System.Windows.Forms.Label();
            this.txtOldPassword = new System.Windows.Forms.TextBox();
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.txtNewPassword = new System.Windows.Forms.TextBox();
            this.lblNewPasswordConfirm = new System.Windows.Forms.Label();
            this.txtNewPasswordConfirm = new System.Windows.Forms.TextBox();
            this.btnChangePassword = new SyteZa.Windows.Forms.ImageButton();
            this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.SuspendLayout();
            // 
            // lblOldPassword
            // 
            this.lblOldPassword.Location = new System.Drawing.Point(10, 20);
            this.lblOldPassword.Name = "lblOldPassword";
            this.lblOldPassword.Size = new System.Drawing.Size(107, 22);
            this.lblOldPassword.Tag = "lblOldPassword";
            this.lblOldPassword.Text = "lblOldPassword";
            // 
            // txtOldPassword
            // 
            this.txtOldPassword.Location = new System.Drawing.Point(129, 20);
            this.txtOldPassword.Name = "txtOldPassword";
            this.txtOldPassword.Size = new System.Drawing.Size(97, 23);
            this.txtOldPassword.TabIndex = 1;
            this.txtOldPassword.GotFocus += new System.EventHandler(this.TextBoxGotFocus);
            this.txtOldPassword.LostFocus += new System.EventHandler(this.TextBoxLostFocus);
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.Location = new System.Drawing.Point(10, 47);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Size = new System.Drawing.Size(113, 18);
            this.lblNewPassword.Tag = "lblNewPassword";
            this.lblNewPassword.Text = "lblNewPassword";
            // 
            // txtNewPassword
            // 
            this.txtNewPassword.Location = new System.Drawing.Point(129, 47);
            this.txtNewPassword.Name = "txtNewPassword";
            this.txtNewPassword.Size = new System.Drawing.Size(97, 23);
            this.txtNewPassword.TabIndex = 3;
            this.txtNewPassword.GotFocus += new System.EventHandler(this.TextBoxGotFocus);
            this.txtNewPassword.LostFocus += new System.EventHandler(this.TextBoxLostFocus);
            // 
            // lblNewPasswordConfirm
            // 
            this.lblNewPasswordConfirm.Location = new System.Drawing.Point(10, 74);
            this.lblNewPasswordConfirm.Name = "lblNewPasswordConfirm";
            this.lblNewPasswordConfirm.Size = new System.Drawing.Size(119, 21);
            this.lblNewPasswordConfirm.Tag = "lblNewPasswordConfirm";
            this.lblNewPasswordConfirm.Text = "lblNewPasswordConfirm";
            // 
            // txtNewPasswordConfirm
            // 
            this.txtNewPasswordConfirm.Location = new System.Drawing.Point(129, 74);
            this.txtNewPasswordConfirm.Name = "txtNewPasswordConfirm";
            this.txtNewPasswordConfirm.Size = new System.Drawing.Size(97, 23);
            this.txtNewPasswordConfirm.TabIndex = 5;
            this.txtNewPasswordConfirm.GotFocus += new System.EventHandler(this.TextBoxGotFocus);
            this.txtNewPasswordConfirm.LostFocus += new System.EventHandler(this.TextBoxLostFocus);
            // 
            // btnChangePassword
            // 
            this.btnChangePassword.Location = new System.Drawing.Point(51, 122);
            this.btnChangePassword.Name = "btnChangePassword";
            this.btnChangePassword.Size = new System.Drawing.Size(117, 28);
            this.btnChangePassword.TabIndex = 6;
            this.btnChangePassword.Tag = "btnChangePassword";
            this.btnChangePassword.Text = "btnChangePassword";
            this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
            // 
            // frmChangePassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.btnChangePassword);
            this.Controls.Add(this.txtNewPasswordConfirm);
            this.Controls.Add(this.lblNewPasswordConfirm);
            this.Controls.Add(this.txtNewPassword);
            this.Controls.Add(this.lblNewPassword);
            this.Controls.Add(this.txtOldPassword);
            this.Controls.Add(this.lblOldPassword);
            this.Menu = this.mainMenu1;
            this.Name = "frmChangePassword";
            this.Text = "frmChangePassword";
            this.Click += new System.EventHandler(this.frmChangePassword_Click);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label lblOldPassword;
        private System.Windows.Forms.TextBox txtOldPassword;
        private System.Windows.Forms.Label lblNewPassword;
        private System.Windows.Forms.TextBox txtNewPassword;
        private System.Windows.Forms.Label lblNewPasswordConfirm;
        private System.Windows.Forms.TextBox txtNewPasswordConfirm;
        private SyteZa.Windows.Forms.ImageButton btnChangePassword;
        private Microsoft.WindowsCE.Forms.InputPanel SIP;
    }
}
