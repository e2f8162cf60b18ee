namespace MiteVo.DRABETRO.DriverClient
{
    partial class frmKeyboardPreferences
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.labelKBLayout = new System.Windows.Forms.Label();
            this.cmbKBLayout = new System.Windows.Forms.ComboBox();
            this.labelKBLanguage = new System.Windows.Forms.Label();
            this.cmbKBLanguage = new System.Windows.Forms.ComboBox();
            this.lblKeyboardType = new System.Windows.Forms.Label();
            this.cmbKeyboardType = new System.Windows.Forms.ComboBox();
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
            this.buttonBack.TabIndex = 3;
            this.buttonBack.TabStop = false;
            this.buttonBack.Transparent = false;
            this.buttonBack.TransparentImageColor = System.Drawing.Color.Magenta;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // labelKBLayout
            // 
            this.labelKBLayout.Location = new System.Drawing.Point(10, 35);
            this.labelKBLayout.Name = "labelKBLayout";
            this.labelKBLayout.Size = new System.Drawing.Size(103, 16);
            this.labelKBLayout.Tag = "labelKBLayout";
            this.labelKBLayout.Text = "Раскладка:";
            // 
            // cmbKBLayout
            // 
            this.cmbKBLayout.Items.Add("Alphabet");
            this.cmbKBLayout.Items.Add("ISO");
            this.cmbKBLayout.Location = new System.Drawing.Point(113, 32);
            this.cmbKBLayout.Name = "cmbKBLayout";
            this.cmbKBLayout.Size = new System.Drawing.Size(113, 23);
            this.cmbKBLayout.TabIndex = 1;
            this.cmbKBLayout.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // labelKBLanguage
            // 
            this.labelKBLanguage.Location = new System.Drawing.Point(10, 7);
            this.labelKBLanguage.Name = "labelKBLanguage";
            this.labelKBLanguage.Size = new System.Drawing.Size(103, 16);
            this.labelKBLanguage.Tag = "labelKBLanguage";
            this.labelKBLanguage.Text = "Язык:";
            // 
            // cmbKBLanguage
            // 
            this.cmbKBLanguage.Items.Add("Английский");
            this.cmbKBLanguage.Items.Add("Немецкий");
            this.cmbKBLanguage.Items.Add("Русский");
            this.cmbKBLanguage.Location = new System.Drawing.Point(113, 4);
            this.cmbKBLanguage.Name = "cmbKBLanguage";
            this.cmbKBLanguage.Size = new System.Drawing.Size(113, 23);
            this.cmbKBLanguage.TabIndex = 0;
            this.cmbKBLanguage.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // lblKeyboardType
            // 
            this.lblKeyboardType.Location = new System.Drawing.Point(10, 64);
            this.lblKeyboardType.Name = "lblKeyboardType";
            this.lblKeyboardType.Size = new System.Drawing.Size(100, 20);
            this.lblKeyboardType.Text = "Тип клавиатуры";
            // 
            // cmbKeyboardType
            // 
            this.cmbKeyboardType.Location = new System.Drawing.Point(113, 63);
            this.cmbKeyboardType.Name = "cmbKeyboardType";
            this.cmbKeyboardType.Size = new System.Drawing.Size(113, 23);
            this.cmbKeyboardType.TabIndex = 9;
            this.cmbKeyboardType.SelectedIndexChanged += new System.EventHandler(this.cmbKeyboardType_SelectedIndexChanged);
            // 
            // frmKeyboardPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.cmbKeyboardType);
            this.Controls.Add(this.lblKeyboardType);
            this.Controls.Add(this.labelKBLanguage);
            this.Controls.Add(this.cmbKBLanguage);
            this.Controls.Add(this.labelKBLayout);
            this.Controls.Add(this.cmbKBLayout);
            this.Controls.Add(this.buttonBack);
            this.Name = "frmKeyboardPreferences";
            this.Text = "frmKeyboardPreferences";
            this.Load += new System.EventHandler(this.frmKeyboardPreferences_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private SyteZa.Windows.Forms.ImageButton buttonBack;
        private System.Windows.Forms.Label labelKBLayout;
        private System.Windows.Forms.ComboBox cmbKBLayout;
        private System.Windows.Forms.Label labelKBLanguage;
        private System.Windows.Forms.ComboBox cmbKBLanguage;
        private System.Windows.Forms.Label lblKeyboardType;
        private System.Windows.Forms.ComboBox cmbKeyboardType;
    }
}
