using System;
using System.Drawing;
using System.Windows.Forms;
using SyteZa.Reflection;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Extensions;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Summary description for frmAbout.
    /// </summary>
    public class frmAbout : SettingsForm
    {
        private System.ComponentModel.IContainer components;
        private ImageButton buttonBack;
        private Label labelUserNameValue;
        private Label labelUserName;
        /// <summary>
        /// RealignControls keeps the designer height of 8 and changes only the separator's position
        /// and width.
        /// </summary>
        private SeparateLabel labelSeparator1;
        /// <summary>
        /// The constructor sets its LinkData to its own text, and linkLabel_LinkClicked reads it
        /// back.
        /// </summary>
        private SyteZa.Windows.Forms.LinkLabel labelHomeSite;
        private PictureBox pbxLogo;
        private Label labelContactsValue;
        private Label labelVersionValue;
        private Label labelRightsReserved;
        private Label labelCopyright;
        private Label labelVersion;
        private Label labelContacts;
        private Label labelProduct;
        private Label labelNetCFVersionValue;
        private Label labelNetCFVersion;

        public frmAbout()
        {
            InitializeComponent();
            // The form takes the full primary screen, and RealignControls lays out against this
            // Width and Height.
            this.Size = Screen.PrimaryScreen.Bounds.Size;
            // The image is set here in code, while InitializeComponent gives the button only an
            // ImageIndex of 0.
            buttonBack.Image = Images.ArrowBack;
            buttonBack.ImageScale = AppInstance.ScreenScale;
            // The back button is visible only when AppInstance.WmVersion is at or below
            // WmVersion.Non. Otherwise the form shows no back button of its own.
            buttonBack.Visible = AppInstance.WmVersion <= WmVersion.Non;
            Strings.Translate(this, "AppName");
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            labelProduct.Text = AssemblyHelper.Product(assembly);
            labelVersionValue.Text = App.Instance.Settings.GetString("AppVersion");
            labelCopyright.Text = AssemblyHelper.Copyright(assembly);
            // This runs after Strings.Translate, so the link target is the label text as it stands
            // after translation. linkLabel_LinkClicked hands that text to IExplore.exe unchanged.
            labelHomeSite.LinkData = labelHomeSite.Text;
            // Environment.Version reports the version of the runtime running the code, not the
            // version of this application.
            labelNetCFVersionValue.Text = Environment.Version.ToString();
            pbxLogo.Image = Images.Logo;
        }

        /// <summary>
        /// Only the back button is recoloured, because it sits in the status bar strip.
        /// </summary>
        public override void OnColorThemeChanged(object sender)
        {
            // StatusBarBackColor is looked up on each theme change, so the button follows the new
            // theme.
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
        {
            int cBorderWidth = App.Instance.BorderWidth;
            int statusBarHeight = App.Instance.StatusBarHeight;
            int cBorderOffset = App.Instance.BorderOffset;
            float scale = AppInstance.ScreenScale;

            // A square screen, with Height equal to Width, takes the landscape branch.
            if (Height > Width)
            {
                pbxLogo.Location = new Point(cBorderOffset, cBorderOffset);
                labelProduct.Location = new Point(pbxLogo.Right + cBorderOffset, cBorderOffset);
                labelVersion.Location = new Point(pbxLogo.Right + cBorderOffset, labelProduct.Bottom);
                // Each value label starts at its caption's Right, so a caption's width sets where
                // its value begins.
                labelVersionValue.Location = new Point(labelVersion.Right, labelVersion.Top);
                labelCopyright.Location = new Point(pbxLogo.Right + cBorderOffset, labelVersion.Bottom);
                labelRightsReserved.Location = new Point(pbxLogo.Right + cBorderOffset, labelCopyright.Bottom);
                // The contacts block starts at the left edge, three offsets below the logo.
                labelContacts.Location = new Point(cBorderOffset, pbxLogo.Bottom + 3 * cBorderOffset);
                labelContactsValue.Location = new Point(labelContacts.Right, labelContacts.Top);
                labelHomeSite.Location = new Point(labelContactsValue.Left, labelContactsValue.Bottom);
                labelSeparator1.Bounds = new Rectangle(cBorderOffset, labelHomeSite.Bottom + 2 * cBorderOffset, Width - 2 * cBorderOffset, labelSeparator1.Height);
                labelUserName.Location = new Point(cBorderOffset, labelSeparator1.Bottom + cBorderOffset);
                labelUserNameValue.Location = new Point(labelUserName.Right, labelSeparator1.Bottom + cBorderOffset);
                labelNetCFVersion.Location = new Point(cBorderOffset, labelUserName.Bottom + cBorderOffset);
                // The value's top follows labelUserNameValue while its caption follows
                // labelUserName. Both are 16 high in the designer, so the pair stays on one line.
                labelNetCFVersionValue.Location = new Point(labelNetCFVersion.Right, labelUserNameValue.Bottom + cBorderOffset);
            }
            else
            {
                // Landscape leaves pbxLogo where it already is and stacks the product column under
                // it, with the contacts beside the logo at the top.
                labelProduct.Location = new Point(cBorderOffset, pbxLogo.Bottom + cBorderOffset);
                labelVersion.Location = new Point(cBorderOffset, labelProduct.Bottom);
                labelVersionValue.Location = new Point(labelVersion.Right, labelVersion.Top);
                labelCopyright.Location = new Point(cBorderOffset, labelVersion.Bottom);
                labelRightsReserved.Location = new Point(cBorderOffset, labelCopyright.Bottom);
                labelContacts.Location = new Point(pbxLogo.Right + cBorderOffset, cBorderOffset);
                // This pulls the contact text left by 4 scaled pixels. At scale 2 that is 8 px.
                labelContactsValue.Location = new Point(labelContacts.Right - (int)(4 * scale), labelContacts.Top);
                labelHomeSite.Location = new Point(labelContactsValue.Left, labelContactsValue.Bottom);
                // The left edge equals labelContacts.Left, so the separator runs from the contacts
                // column to one offset short of the right edge. For example, Width 320, left 100
                // and offset 4 give a width of 216.
                labelSeparator1.Bounds = new Rectangle(pbxLogo.Right + cBorderOffset, labelHomeSite.Bottom + 3 * cBorderOffset, Width - labelContacts.Left - cBorderOffset, labelSeparator1.Height);
                // The user name row is placed one offset to the right of labelProduct's right
                // edge, below the separator.
                labelUserName.Location = new Point(labelProduct.Right + cBorderOffset, labelSeparator1.Bottom + cBorderOffset);
                labelUserNameValue.Location = new Point(labelUserName.Right, labelSeparator1.Bottom + cBorderOffset);
            }
            // The button fills the status bar strip below the top border. For example, Height 294,
            // statusBarHeight 26 and cBorderWidth 1 give top 269 and height 25.
            buttonBack.Bounds = new Rectangle(4, Height - statusBarHeight + cBorderWidth, buttonBack.Width, statusBarHeight - cBorderWidth);
        }

        public override void UpdateData()
        {
            // The login is refreshed on every call, so the label follows the current user.
            labelUserNameValue.Text = App.Instance.UserLogin;
        }

        #region Event Handlers

        private void buttonBack_Click(object sender, EventArgs e)
        {
            // Closing is the button's only action, and it sets no DialogResult.
            this.Close();
        }

        private void linkLabel_LinkClicked(object sender, SyteZa.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // If LinkData is not a string, this yields null.
                String targetURL = labelHomeSite.LinkData as string;
                // The link is marked visited before the launch, so it changes colour even when
                // Process.Start throws.
                labelHomeSite.LinkVisited = true;
                System.Diagnostics.Process.Start("IExplore.exe", targetURL);
            }
            catch (Exception Ex)
            {
                // A failed browser launch is only logged, and the user sees nothing.
                Mitevo.Common.Diagnostics.ApplicationLog.LogException(Ex);
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only components is released here, and the controls themselves are disposed through
            // base.Dispose.
            if (disposing)
            {                
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.labelUserNameValue = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.labelSeparator1 = new SyteZa.Windows.Forms.SeparateLabel();
            this.labelHomeSite = new SyteZa.Windows.Forms.LinkLabel();
            this.pbxLogo = new System.Windows.Forms.PictureBox();
            this.labelContactsValue = new System.Windows.Forms.Label();
            this.labelVersionValue = new System.Windows.Forms.Label();
            this.labelRightsReserved = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelContacts = new System.Windows.Forms.Label();
            this.labelProduct = new System.Windows.Forms.Label();
            this.labelNetCFVersionValue = new System.Windows.Forms.Label();
            this.labelNetCFVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            this.buttonBack.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.buttonBack.ImageIndex = 0;
            this.buttonBack.Location = new System.Drawing.Point(7, 269);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.ShowBorder = false;
            this.buttonBack.Size = new System.Drawing.Size(50, 22);
            this.buttonBack.Standard = false;
            this.buttonBack.TabIndex = 18;
            this.buttonBack.TabStop = false;
            this.buttonBack.Transparent = false;
            this.buttonBack.TransparentImageColor = System.Drawing.Color.Magenta;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // labelUserNameValue
            // 
            this.labelUserNameValue.Location = new System.Drawing.Point(103, 186);
            this.labelUserNameValue.Name = "labelUserNameValue";
            this.labelUserNameValue.Size = new System.Drawing.Size(126, 16);
            this.labelUserNameValue.Tag = "labelUserNameValue";
            this.labelUserNameValue.Text = "Jane Sample";
            // 
            // labelUserName
            // 
            this.labelUserName.Location = new System.Drawing.Point(8, 186);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(89, 16);
            this.labelUserName.Tag = "labelUserName";
            this.labelUserName.Text = "Имя пользователя:";
            // 
            // labelSeparator1
            // 
            this.labelSeparator1.Location = new System.Drawing.Point(8, 173);
            this.labelSeparator1.Name = "labelSeparator1";
            this.labelSeparator1.Size = new System.Drawing.Size(221, 8);
            this.labelSeparator1.TabIndex = 45;
            this.labelSeparator1.TabStop = false;
            // 
            // labelHomeSite
            // 
            this.labelHomeSite.ActiveLinkColor = System.Drawing.Color.DodgerBlue;
            this.labelHomeSite.AutoSize = true;
            this.labelHomeSite.LinkColor = System.Drawing.Color.Black;
            this.labelHomeSite.LinkVisited = false;
            this.labelHomeSite.Location = new System.Drawing.Point(72, 153);
            this.labelHomeSite.Name = "labelHomeSite";
            this.labelHomeSite.Size = new System.Drawing.Size(122, 16);
            this.labelHomeSite.TabIndex = 38;
            this.labelHomeSite.TabStop = false;
            this.labelHomeSite.Tag = "labelHomeSite";
            this.labelHomeSite.Text = "dispatch.example";
            this.labelHomeSite.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(192)), ((int)(0)), ((int)(192)));
            this.labelHomeSite.LinkClicked += new SyteZa.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // pbxLogo
            // 
            this.pbxLogo.BackColor = System.Drawing.Color.White;
            this.pbxLogo.Location = new System.Drawing.Point(7, 13);
            this.pbxLogo.Name = "pbxLogo";
            this.pbxLogo.Size = new System.Drawing.Size(90, 70);
            this.pbxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // labelContactsValue
            // 
            this.labelContactsValue.Location = new System.Drawing.Point(72, 107);
            this.labelContactsValue.Name = "labelContactsValue";
            this.labelContactsValue.Size = new System.Drawing.Size(161, 45);
            this.labelContactsValue.Tag = "labelContactsValue";
            this.labelContactsValue.Text = "Кассель,\r\nтел\r\ne-mail\r\n";
            // 
            // labelVersionValue
            // 
            this.labelVersionValue.Location = new System.Drawing.Point(158, 28);
            this.labelVersionValue.Name = "labelVersionValue";
            this.labelVersionValue.Size = new System.Drawing.Size(79, 16);
            this.labelVersionValue.Tag = "labelVersionValue";
            this.labelVersionValue.Text = "Версия";
            // 
            // labelRightsReserved
            // 
            this.labelRightsReserved.Location = new System.Drawing.Point(110, 64);
            this.labelRightsReserved.Name = "labelRightsReserved";
            this.labelRightsReserved.Size = new System.Drawing.Size(119, 31);
            this.labelRightsReserved.Tag = "labelRightsReserved";
            this.labelRightsReserved.Text = "Все права защищены.";
            // 
            // labelCopyright
            // 
            this.labelCopyright.Location = new System.Drawing.Point(110, 46);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(122, 16);
            this.labelCopyright.Tag = "labelCopyright";
            this.labelCopyright.Text = "Копирайт";
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(110, 28);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(52, 16);
            this.labelVersion.Tag = "labelVersion";
            this.labelVersion.Text = "Версия";
            // 
            // labelContacts
            // 
            this.labelContacts.Location = new System.Drawing.Point(7, 107);
            this.labelContacts.Name = "labelContacts";
            this.labelContacts.Size = new System.Drawing.Size(66, 16);
            this.labelContacts.Tag = "labelContacts";
            this.labelContacts.Text = "Контакты: ";
            // 
            // labelProduct
            // 
            this.labelProduct.Location = new System.Drawing.Point(110, 10);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new System.Drawing.Size(122, 16);
            this.labelProduct.Tag = "labelProduct";
            this.labelProduct.Text = "Продукт";
            // 
            // labelNetCFVersionValue
            // 
            this.labelNetCFVersionValue.Location = new System.Drawing.Point(136, 212);
            this.labelNetCFVersionValue.Name = "labelNetCFVersionValue";
            this.labelNetCFVersionValue.Size = new System.Drawing.Size(93, 16);
            this.labelNetCFVersionValue.Tag = "labelNetCFVersionValue";
            // 
            // labelNetCFVersion
            // 
            this.labelNetCFVersion.Location = new System.Drawing.Point(8, 212);
            this.labelNetCFVersion.Name = "labelNetCFVersion";
            this.labelNetCFVersion.Size = new System.Drawing.Size(113, 16);
            this.labelNetCFVersion.Tag = "labelNetCFVersion";
            this.labelNetCFVersion.Text = "Версия среды:";
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.labelNetCFVersionValue);
            this.Controls.Add(this.labelNetCFVersion);
            this.Controls.Add(this.labelUserNameValue);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.labelSeparator1);
            this.Controls.Add(this.labelHomeSite);
            this.Controls.Add(this.pbxLogo);
            this.Controls.Add(this.labelContactsValue);
            this.Controls.Add(this.labelVersionValue);
            this.Controls.Add(this.labelRightsReserved);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelContacts);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.buttonBack);
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.Text = "frmAbout";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
