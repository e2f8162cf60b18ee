using System.Windows.Forms;
using System.ComponentModel;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmSplash : Form
    {
        #region Элементы управления

        private System.Windows.Forms.PictureBox pbxSplash;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelAppCaption;
        private SyteZa.Windows.Forms.ProgressBarEx progressBar;
        private System.ComponentModel.IContainer components = null;

        #endregion
        #region Данные

        private bool m_showLoadProgressBar = false;
        private float m_screenScale = 0;

        #endregion
        #region Общие
        
        public frmSplash() : base()
        {
            InitializeComponent();
            this.TopMost = true;
            System.Drawing.Rectangle rect = Screen.PrimaryScreen.Bounds;
            // The scale is the longer screen side over 640, so it is the same in portrait and
            // landscape; for example 480 px gives 0.75.
            if (rect.Height > rect.Width)
                m_screenScale = rect.Height / 640f;
            else
                m_screenScale = rect.Width / 640f;
            this.Text = Strings.AppName;
            progressBar.Visible = m_showLoadProgressBar;
            progressBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            labelStatus.Text = "";
            this.RealignControls();
        }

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
            this.pbxSplash = new System.Windows.Forms.PictureBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelAppCaption = new System.Windows.Forms.Label();
            this.progressBar = new SyteZa.Windows.Forms.ProgressBarEx();
            this.SuspendLayout();
            // 
            // pbxSplash
            // 
            this.pbxSplash.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.pbxSplash.Location = new System.Drawing.Point(3, 22);
            this.pbxSplash.Name = "pbxSplash";
            this.pbxSplash.Size = new System.Drawing.Size(196, 140);
            this.pbxSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(0, 165);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(196, 17);
            this.labelStatus.Text = "Status";
            // 
            // labelAppCaption
            // 
            this.labelAppCaption.BackColor = System.Drawing.Color.FromArgb(255, 204, 0);
            this.labelAppCaption.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.labelAppCaption.Location = new System.Drawing.Point(0, 0);
            this.labelAppCaption.Name = "labelAppCaption";
            this.labelAppCaption.Size = new System.Drawing.Size(196, 19);
            this.labelAppCaption.Text = "Клиент водителя";
            this.labelAppCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.BarGradientColor = System.Drawing.Color.Gainsboro;
            this.progressBar.Location = new System.Drawing.Point(3, 185);
            this.progressBar.Maximum = 100;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(200, 8);
            this.progressBar.TabIndex = 3;
            this.progressBar.Text = "progressBar";
            this.progressBar.Value = 0;
            // 
            // frmSplash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(255, 204, 0);
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.pbxSplash);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelAppCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "frmSplash";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmSplash_Paint);
            this.ResumeLayout(false);
        }
        #endregion
        #region Свойства

        public string Status
        {
            get 
            {
                return labelStatus.Text;
            }
            set 
            {
                // A leading space is added, so the getter returns the text with that space, not
                // the value exactly as it was set.
                labelStatus.Text = " " + value;
                // Update forces a repaint at once, so the new status shows even while startup work
                // keeps the UI thread busy.
                this.Update(); 
            }
        }

        public int LoadPercent
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                progressBar.Value = value;
                // The bar itself is redrawn only when it is visible.
                if (m_showLoadProgressBar)
                    progressBar.Update();
                this.Update();
            }
        }

        public bool ShowLoadProgress
        {
            get 
            { 
                return m_showLoadProgressBar; 
            }
            set 
            {
                if (m_showLoadProgressBar != value)
                {
                    m_showLoadProgressBar = value;
                    progressBar.Visible = m_showLoadProgressBar;
                    this.RealignControls();
                    this.Update();
                }
            }
        }

        public System.Drawing.Image SplashImage
        {
            get
            {
                return this.pbxSplash.Image;
            }
            set 
            {
                pbxSplash.Image = value;
            }
        }

        #endregion
        #region Показ окна
        
        #region Управление расположением дочерних элементов
        /// <summary>
        /// Stacks caption, image, status and, when shown, the progress bar with a gap of 2 × scale
        /// between them, sizes the form to fit and centres it on the primary screen.
        /// </summary>
        private void RealignControls()
        {
            int spacing = (int)(2 * m_screenScale);

            labelAppCaption.Width = pbxSplash.Width;
            labelStatus.Width = pbxSplash.Width;
            progressBar.Width = pbxSplash.Width;

            labelAppCaption.Location = new System.Drawing.Point(spacing, spacing);

            pbxSplash.Location = new System.Drawing.Point(spacing, labelAppCaption.Bottom + spacing);
            labelStatus.Location = new System.Drawing.Point(spacing, pbxSplash.Bottom + spacing);
            progressBar.Location = new System.Drawing.Point(spacing, labelStatus.Bottom + spacing);

            // With the bar shown there are five gaps (top, three between items, bottom), without
            // it four; for example at scale 1, spacing 2 gives heights 19+17+140+8+10.
            if(m_showLoadProgressBar)
                this.Size = new System.Drawing.Size(pbxSplash.Size.Width + 2 * spacing, labelAppCaption.Height + labelStatus.Height + 
                                                                           pbxSplash.Height + progressBar.Height + 5 * spacing);
            else
                this.Size = new System.Drawing.Size(pbxSplash.Size.Width + 2 * spacing, labelAppCaption.Height + labelStatus.Height +
                                                                           pbxSplash.Height+ 4 * spacing);
            System.Drawing.Rectangle rect = Screen.PrimaryScreen.Bounds;
            this.Location = new System.Drawing.Point((rect.Width - this.Width) / 2, (rect.Height - this.Height) / 2);
        }

        #endregion
        #endregion
        #region Обработчики событий

        private void frmSplash_Paint(object sender, PaintEventArgs e)
        {
            // The border is 2 × the system border width; the rectangle is shrunk by 1 so the right
            // and bottom edges fall inside the client area.
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black,
                                        2 * SystemInformation.BorderSize.Width);
            System.Drawing.Rectangle rect = this.ClientRectangle;
            rect.Height -= 1;
            rect.Width -= 1;

            e.Graphics.DrawRectangle(pen, rect);
        }
        #endregion
    }
}
