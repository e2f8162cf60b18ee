using System;
using System.Drawing;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using Mitevo.Drabetro.Tariffs2;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    /// <summary>
    /// Asked for a transfer trip: the driver picks the transfer point the trip goes to, from the
    /// points of the tariff. Cancel leaves SelectedGeoPoint null (no transfer point).
    /// </summary>
    public class frmSelectTransferPoint : Form
    {
        #region Properties

        public GeoPointParameter SelectedGeoPoint { get; private set; }

        #endregion
        private System.ComponentModel.IContainer components = null;
        private ListBox listBoxPoints;
        private Label labelCaption;
        private Button buttonCancel;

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
            this.listBoxPoints = new System.Windows.Forms.ListBox();
            this.labelCaption = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxPoints
            // 
            this.listBoxPoints.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.listBoxPoints.Location = new System.Drawing.Point(3, 24);
            this.listBoxPoints.Name = "listBoxPoints";
            this.listBoxPoints.Size = new System.Drawing.Size(234, 211);
            this.listBoxPoints.TabIndex = 0;
            this.listBoxPoints.SelectedIndexChanged += new System.EventHandler(this.listBoxPoints_SelectedIndexChanged);
            // 
            // labelCaption
            // 
            this.labelCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelCaption.Location = new System.Drawing.Point(1, 1);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(238, 20);
            this.labelCaption.Text = "Укажите пункт трансфера";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(70, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Отмена";
            // 
            // frmSelectTransferPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.listBoxPoints);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSelectTransferPoint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmSelectTransferPoint";
            this.ResumeLayout(false);
        }

        public frmSelectTransferPoint()
        {
            InitializeComponent();
            Bounds = Screen.PrimaryScreen.WorkingArea;
            labelCaption.Text = Strings.Get("strSelectTransferPoint");
            buttonCancel.Text = Strings.StrCancel;
            RealignControls();
            try
            {
                // The points the trip can go to; their captions are the point names.
                var points = GeoPointHelper.GetTransferGeoPoints(ConditionsUseGeoPoint.In);
                if (points != null)
                    foreach (var point in points)
                        listBoxPoints.Items.Add(new MultilineListBoxItem(point.Text, null, point));
            }
            catch (Exception exc)
            {
                ApplicationLog.LogException(exc);
            }
        }

        public void RealignControls()
        {
            int offset = App.Instance.BorderOffset;
            labelCaption.Bounds = new Rectangle(1, 1, Width - 2, labelCaption.Height);
            buttonCancel.Bounds = new Rectangle(Width / 4, Height - offset - (int)(40 * AppInstance.ScreenScale), Width / 2, (int)(40 * AppInstance.ScreenScale));
            listBoxPoints.Bounds = new Rectangle(3, labelCaption.Bottom + offset, Width - 6, buttonCancel.Top - offset - labelCaption.Bottom - offset);
        }

        private void listBoxPoints_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = listBoxPoints.SelectedItem as MultilineListBoxItem;
            if (item == null)
                return;
            SelectedGeoPoint = (GeoPointParameter)item.Tag;
            DialogResult = DialogResult.OK;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(Color.White), ClientRectangle);
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, Width - 1, Height - 1);
        }
    }
}
