/*
 * A borderless pop-up that lists districts and lets the driver pick a destination.
 * DistrictsReceived fills the list and the Districts array in the same order, so a list index is
 * also an array index. A selection writes the chosen district's Id to
 * App.Instance.OrderDestination. Every selection event ends by closing, which OnClosing turns into
 * hiding. SetSelectedDistrict works the other way, selecting the row that matches the current
 * OrderDestination.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyteZa.DORLELIO.Common;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace MiteVo.DRABETRO.DriverClient
{
    public class frmDistricts : Form
    {
        #region Properties

        public int SelectedDistrictId { get; set; }

        private District[] Districts { get; set; }

        #endregion
        private System.ComponentModel.IContainer components = null;
        private ListBox listBoxDistricts;
        private Label labelCaption;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. RealignControls replaces these bounds and the constructor replaces the
        /// caption text. StartPosition is Manual, so the caller must place the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxDistricts = new System.Windows.Forms.ListBox();
            this.labelCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listBoxDistricts
            // 
            this.listBoxDistricts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxDistricts.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.listBoxDistricts.Location = new System.Drawing.Point(3, 16);
            this.listBoxDistricts.Name = "listBoxDistricts";
            this.listBoxDistricts.Size = new System.Drawing.Size(234, 211);
            this.listBoxDistricts.TabIndex = 0;
            this.listBoxDistricts.SelectedIndexChanged += new System.EventHandler(this.listBoxDistricts_SelectedIndexChanged);
            // 
            // labelCaption
            // 
            this.labelCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelCaption.Location = new System.Drawing.Point(19, 253);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(203, 20);
            this.labelCaption.Text = "Укажите район следования";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmDistricts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.listBoxDistricts);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "frmDistricts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmDistricts";
            this.ResumeLayout(false);

        }

        public frmDistricts()
        {
            InitializeComponent();
            RealignControls();
            labelCaption.Text = Strings.StrSelectDestinationDistrict;
        }
        public void Clear()
        {
            listBoxDistricts.Items.Clear();
        }

        /// <summary>
        /// With the designer size 240×294, a 20-pixel caption and BorderOffset 2, the caption ends
        /// at 21 and the list gets (3, 23, 234, 268).
        /// </summary>
        public void RealignControls()
        {
            labelCaption.TextAlign = ContentAlignment.TopCenter;
            labelCaption.BackColor = Color.White;
            // The caption starts at 1 and spans Width - 2, so the one-pixel frame drawn by OnPaint
            // stays visible around it.
            labelCaption.Bounds = new Rectangle(1, 1, Width - 2, labelCaption.Height);
            // The list fills the rest of the form under the caption, BorderOffset below it, with a
            // 3-pixel margin.
            listBoxDistricts.Bounds = new Rectangle(3, labelCaption.Bottom + App.Instance.BorderOffset, Width - 6, Height - 3 - labelCaption.Bottom - App.Instance.BorderOffset);

        }

        public void DistrictsReceived(District[] districts)
        {
            // Clearing first and resetting SelectedDistrictId keeps the rows and the Districts
            // array aligned. It also means the first tap on any row, including row 0, counts as a
            // new choice.
            Clear();
            // -1 means no district chosen.
            SelectedDistrictId = -1;
            Districts = districts;
            foreach (District d in districts)
            {
                listBoxDistricts.Items.Add(
                    new MultilineListBoxItem(d.ToString(), null, d));
            }
        }

        #region events

        /// <summary>
        /// SelectedDistrictId is the list index, not the district's Id. Tapping the current row
        /// again clears the choice. Any other row sets OrderDestination to that district's Id. The
        /// form is hidden in finally whatever happened.
        /// </summary>
        private void listBoxDistricts_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var index = listBoxDistricts.SelectedIndex;
                if (index >= 0 && index < Districts.Length)
                {
                    if (SelectedDistrictId == index)
                    {
                        SelectedDistrictId = -1;
                        // Setting SelectedIndex raises this handler again with index -1. That
                        // nested call finds SelectedDistrictId already -1, changes nothing more
                        // and closes.
                        listBoxDistricts.SelectedIndex = -1;
                    }
                    else
                    {
                        SelectedDistrictId = index;
                        App.Instance.OrderDestination = Districts[SelectedDistrictId].Id;
                        App.Instance.OrdersForm.ReadyByCompletion = true;
                    }
                }
                else
                {
                    // An out-of-range index, such as -1 after clearing, resets the destination
                    // only if one was chosen.
                    if (SelectedDistrictId != -1)
                    {
                        SelectedDistrictId = -1;
                        App.Instance.OrderDestination = -1;
                    }
                }
            }
            catch (Exception exc)
            {
                ApplicationLog.LogException(exc);
            }
            finally
            {
                // This runs even after a logged exception, so the pop-up does not stay open after
                // a selection event.
                Close();
            }
        }

        /// <summary>
        /// Selects the row whose district Id equals OrderDestination, leaving the selection as is
        /// when none matches. Setting SelectedIndex raises SelectedIndexChanged, so the handler
        /// runs and hides the form.
        /// </summary>
        public void SetSelectedDistrict()
        {
            for (var i=0; i<listBoxDistricts.Items.Count; i++)
            {
                var item = (District)((MultilineListBoxItem)listBoxDistricts.Items[i]).Tag;
                if (item.Id == App.Instance.OrderDestination)
                {
                    // Returns at the first match, so if several districts share an Id the earliest
                    // row is selected.
                    listBoxDistricts.SelectedIndex = i;
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Closing is turned into hiding, so the same instance and its list can be shown again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // There is no base call. The whole client area is repainted white and a black frame is
            // drawn one pixel inside the edge, which is why RealignControls insets the caption by
            // 1 and the list by 3.
            e.Graphics.FillRectangle(new SolidBrush(Color.White), ClientRectangle);
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, Width - 1, Height - 1);
        }
    }
}
