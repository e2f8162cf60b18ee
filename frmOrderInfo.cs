/*
 * Shows a message in a borderless popup with an Info-coloured background and a black frame, and
 * closes it when clicked. OnPaint joins the message into a single line and grows the font until
 * the text is estimated to fill the form. It then splits the text into rows with
 * StringMeasureUtils.SplitByWidth and draws each row centred in its own equal-height band.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Tools;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmOrderInfo : Form
    {
        #region properties

        private string MessageText { get; set; }

        #endregion

        private System.ComponentModel.IContainer components = null;

        #region constructor

        public frmOrderInfo(string message)
        {
            InitializeComponent();

            MessageText = message;
        }

        #endregion

        #region events

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(SystemColors.Info), ClientRectangle);

            var rect = new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height -1);
            e.Graphics.DrawRectangle(new Pen(Color.Black), rect);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(SystemColors.Info), ClientRectangle);
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, Width - 1, Height - 1);
            string message = MessageText;
            // Line breaks become spaces so that SplitByWidth can re-wrap the text freely. "\r\n"
            // is replaced before "\n" so that each Windows line break becomes one space rather
            // than two.
            message = message.Replace("\r\n", " ");
            message = message.Replace("\n", " ");
            float fontSize = 9;
            var font = new Font(this.Font.Name, fontSize, FontStyle.Regular);
            Size size;
            float viewHeight;

            // The estimated height is the single-line width divided by the usable width
            // (Width-20), giving the number of rows, times the line height plus 12. For example, a
            // width of 880 and a height of 14 on a 240-wide form give 880/220 × 26 = 104. While
            // this stays below Height-15 the font grows by 1. Once it reaches that limit, the size
            // steps back by one and the loop stops.
            do
            {
                size = e.Graphics.MeasureString(message, font).ToSize();
                viewHeight = size.Width / (Width - 20f) * (size.Height + 12);
                if (viewHeight >= Height - 15)
                {
                    fontSize -= 1;
                    break;
                }
                fontSize += 1;
                font = new Font(this.Font.Name, fontSize, FontStyle.Regular);
            }
            while (viewHeight < Height - 15 && fontSize <= 24);

            
            
            // If even size 24 fits, the loop exits with fontSize at 25, so Math.Min caps it at 24.
            this.Font = new Font(this.Font.Name, Math.Min(fontSize, 24), FontStyle.Regular);

            var rows = StringMeasureUtils.SplitByWidth(e.Graphics, message, Font, Width - 10);
            var rect = new Rectangle(5, 5, Width - 10, Height - 10);

            for (int i = 0; i < rows.Length; i++)
            {
                // Each row gets an equal share of the inner height, using integer division. For
                // example, 284 px split over 4 rows gives bands of 71 px.
                var r = new Rectangle(rect.X, rect.Y + i * (rect.Height/rows.Length), rect.Width, rect.Height/rows.Length);
                e.Graphics.DrawString(rows[i], Font, new SolidBrush(Color.Black), r,
                    new StringFormat
                        {
                            LineAlignment = StringAlignment.Center,
                            Alignment = StringAlignment.Center
                        });
            }
        }

        private void frmOrderInfo_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion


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
            this.SuspendLayout();
            // 
            // frmOrderInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "frmOrderInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmOrderInfo";
            this.Click += new System.EventHandler(this.frmOrderInfo_Click);
            this.ResumeLayout(false);

        }
    }
}
