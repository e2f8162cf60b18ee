/*
 * Builds a panel row for one recipient, with a check box image, a status image and the recipient's
 * name, and lets the user toggle its selection. The constructor creates and places the child
 * controls, then performs one toggle to set the starting check image. Clicking the check image,
 * the status image or the panel background flips IsSelected, swaps the check image and raises
 * OnItemCheckChanged. Resizing re-centres the children vertically, and setting BackColor passes
 * the colour to every child.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;
using SyteZa.MiteVo;
using MiteVo.DRABETRO.DriverClient.Tools;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public class RecepientItem : Panel
    {
        /// <summary>
        /// Raised after every toggle, including the one run inside the constructor, before any
        /// outside code has had a chance to subscribe.
        /// </summary>
        public event Action OnItemCheckChanged;

        private PictureBox CheckedPicBox { get; set; }
        private PictureBox StatusPicBox { get; set; }
        private Label RecepientLabel { get; set; }

        public int RecepientId { get; private set; }
        public string RecepientName { get; private set; }
        public Boolean IsSelected { get; private set; }

        public RecepientItem(Image statusImage, int recepientId, string recepientName)
            : base()
        {
            InitializeContainer();
            RecepientId = recepientId;
            RecepientName = recepientName;
            // Set to true only so that the toggle below turns it to false; a new item therefore
            // starts unselected and shows the Unchecked image.
            IsSelected = true;
            if (RecepientLabel != null)
                RecepientLabel.Text = recepientName;

            if (StatusPicBox != null && statusImage != null)
                StatusPicBox.Image = statusImage;

            if (CheckedPicBox != null)
                OnCheckedPicBoxClick(CheckedPicBox, EventArgs.Empty);
        }

        /// <summary>
        /// Creates the three children at their starting positions; OnResize recomputes their places
        /// and the label's size later, since the panel's size at this point may not be final.
        /// </summary>
        private void InitializeContainer()
        {
            this.Location = new System.Drawing.Point(this.Bounds.X, this.Bounds.Y);
            this.Size = new System.Drawing.Size(this.Bounds.Width, this.Bounds.Height);

            float scale = AppInstance.ScreenScale;

            CheckedPicBox = new PictureBox()
            {
                Location = new Point(5, 5),
                Size = new System.Drawing.Size((int)(48 * scale), (int)(48 * scale)),
                Visible = true
            };

            StatusPicBox = new PictureBox()
            {
                Location = new Point(CheckedPicBox.Right + 5, 5),
                Size = new System.Drawing.Size((int)(48 * scale), (int)(48 * scale)),
                Visible = true,
                BackColor = System.Drawing.SystemColors.Window
            };

            StatusPicBox.Paint += OnPicBoxPaint;

            RecepientLabel = new Label()
            {
                Bounds = new System.Drawing.Rectangle(StatusPicBox.Right + 5, 5, this.Bounds.Width - StatusPicBox.Width - 5, this.Height - 5),
                Visible = true,
                Font = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Regular),
                BackColor = System.Drawing.SystemColors.Window
            };



            // The label is not wired to the click handler, so clicking the name does not toggle
            // the item.
            this.CheckedPicBox.Click += OnCheckedPicBoxClick;
            this.CheckedPicBox.Paint += OnPicBoxPaint;
            this.StatusPicBox.Click += OnCheckedPicBoxClick;
            this.Click += OnCheckedPicBoxClick;


            this.Controls.Add(this.CheckedPicBox);
            this.Controls.Add(this.StatusPicBox);
            this.Controls.Add(this.RecepientLabel);
        }

        /// <summary>
        /// Shared by both image boxes: it fills the box with the panel's BackColor, then draws the
        /// box's Image stretched to fill it. Any exception is logged, not rethrown.
        /// </summary>
        private void OnPicBoxPaint(Object sender, PaintEventArgs e)
        {
            try
            {
                PictureBox picBox = (PictureBox)sender;
                e.Graphics.Clear(this.BackColor);
                GraphicsExtension.DrawImageTransparent(e.Graphics, picBox.Image, new Rectangle(0, 0, picBox.Width, picBox.Height));
            }
            catch (Exception e2)
            {
                ApplicationLog.LogException(e2);
            }
        }

        /// <summary>
        /// Serves as the click handler for the check image, the status image and the panel, and is
        /// also called once by the constructor.
        /// </summary>
        private void OnCheckedPicBoxClick(Object sender, EventArgs e)
        {
            try
            {
                IsSelected = !IsSelected;


                // A new ImageList is built on each toggle, so both images come out at the current
                // scaled size; index 0 holds Checked and index 1 holds Unchecked.
                ImageList img = new ImageList() { ImageSize = new System.Drawing.Size((int)(48 * AppInstance.ScreenScale), (int)(48 * AppInstance.ScreenScale)) };
                img.Images.Add(Images.Checked);
                img.Images.Add(Images.Unchecked);

                CheckedPicBox.Image = img.Images[IsSelected ? 0 : 1];

                Action handler = OnItemCheckChanged;
                if (handler != null)
                    handler();
            }
            catch (Exception e2)
            {
                ApplicationLog.LogException(e2);
            }
        }

        /// <summary>
        /// The null checks cover calls made before InitializeContainer has created the children.
        /// Each child is centred vertically: with a panel height of 80 and a box height of 48, the
        /// box's y is 16.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                if (CheckedPicBox != null)
                    CheckedPicBox.Location = new Point(5, (this.Height - CheckedPicBox.Height) / 2);

                if (CheckedPicBox != null && StatusPicBox != null)
                    StatusPicBox.Location = new Point(CheckedPicBox.Right + 5, (this.Height - StatusPicBox.Height) / 2);

                if (RecepientLabel != null && StatusPicBox != null)
                {
                    RecepientLabel.Width = this.Bounds.Width - StatusPicBox.Width - 5;
                    // The label's height follows the measured height of its text plus 5, which
                    // keeps it centred as one line of text and not stretched to the panel's full
                    // height.
                    Size size = this.CreateGraphics().MeasureString(RecepientLabel.Text, RecepientLabel.Font).ToSize();
                    RecepientLabel.Height = size.Height + 5;
                    RecepientLabel.Location = new Point(StatusPicBox.Right + 5, (this.Height - RecepientLabel.Height) / 2);
                }
            }
            catch (Exception e2)
            {
                ApplicationLog.LogException(e2);
            }
        }

        /// <summary>
        /// The colour is passed to every child so the row looks uniform and matches the colour
        /// OnPicBoxPaint clears with. The null checks cover a set made before the children exist.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                if (RecepientLabel != null)
                    RecepientLabel.BackColor = value;
                if (CheckedPicBox != null)
                    CheckedPicBox.BackColor = value;
                if (StatusPicBox != null)
                    StatusPicBox.BackColor = value;
            }
        }

    }
}
