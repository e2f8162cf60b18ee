/*
 * A list box in which every row ends in a button strip of ButtonWidth pixels, filled with
 * ButtonColor and optionally showing a centred, colour-keyed image. Mouse-down in the text part
 * goes through normal item selection, while mouse-down in the strip records the row in ButtonIndex
 * and marks the button pressed. Mouse-move cancels either press once the pointer leaves the
 * pressed area, and mouse-up clears both. ButtonClick is raised from OnClick only while the button
 * press is still set, so a press dragged off the button raises no ButtonClick.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
    public class ButtonListBox : CustomListBox
    {
        private Color m_buttonColor;
        private Image m_buttonImage;
        /// <summary>
        /// True between a mouse-down on a button strip and the next mouse-up, unless the pointer
        /// leaves that strip first.
        /// </summary>
        private bool m_bButtonPressed;
        /// <summary>
        /// Row of the button last pressed; set to -1 on mouse-up after a button press.
        /// </summary>
        private int m_buttonIndex;
        private int m_buttonWidth;
        /// <summary>
        /// Tracks a press that began in the text part of a row, so its Pressed flag can be cleared
        /// when the pointer leaves or is released.
        /// </summary>
        private bool m_bItemPressed;
        private float m_imageScale;

        private IContainer components = null;

        public event EventHandler ButtonClick;

        public ButtonListBox()
        {
            InitializeComponent();
            m_buttonColor = BackColor;
            m_buttonImage = null;
            m_bButtonPressed = false;
            m_buttonWidth = 20;
            m_bItemPressed = false;
            m_imageScale = 1f;
        }

        public Color ButtonColor
        {
            get { return m_buttonColor; }
            set
            {
                if (value != m_buttonColor)
                {
                    m_buttonColor = value;
                    Invalidate();
                }
            }
        }

        public Image ButtonImage
        {
            get { return m_buttonImage; }
            set
            {
                if (!ReferenceEquals(value, m_buttonImage))
                {
                    m_buttonImage = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Valid for handlers of ButtonClick, which run while the pressed row is still recorded.
        /// </summary>
        public int ButtonIndex
        {
            get { return m_buttonIndex; }
        }

        public int ButtonWidth
        {
            get { return m_buttonWidth; }
            set
            {
                if (value != m_buttonWidth)
                {
                    m_buttonWidth = value;
                    Invalidate();
                }
            }
        }

        public float ImageScale
        {
            get { return m_imageScale; }
            set
            {
                if (m_imageScale != value)
                {
                    m_imageScale = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// ButtonClick depends on the Click notification arriving while m_bButtonPressed is still
        /// set, before OnMouseUp clears it.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            EventHandler handler = ButtonClick;
            if (m_bButtonPressed && handler != null)
                handler(this, e);
            base.OnClick(e);
        }

        /// <summary>
        /// The base class draws the item into a rectangle narrowed by the button width, then the
        /// strip is painted over the remaining right edge; with a width of 200 and ButtonWidth 20
        /// the text gets 180 pixels and the button covers x 180 to 200.
        /// </summary>
        protected override void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            int border = SystemInformation.BorderSize.Width;

            DrawItemEventArgs itemArgs = new DrawItemEventArgs(e.Graphics, e.Font,
                new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - m_buttonWidth, e.Bounds.Height),
                e.Index, e.State);
            base.OnDrawItem(sender, itemArgs);

            Rectangle buttonRect = e.Bounds;
            // The left edge is taken from the bounds' width rather than their right edge, so it
            // matches the hit-test rectangles built in the mouse handlers.
            buttonRect = new Rectangle(buttonRect.Width - m_buttonWidth, buttonRect.Top, m_buttonWidth, buttonRect.Height);

            using (SolidBrush brush = new SolidBrush(m_buttonColor))
            {
                e.Graphics.FillRectangle(brush, buttonRect);
            }

            if (m_buttonImage != null && m_buttonWidth > 0)
            {
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    // Giving the same colour as both low and high key makes exactly that colour
                    // transparent when the image is drawn.
                    attributes.SetColorKey(BackgroundImageColor(m_buttonImage), BackgroundImageColor(m_buttonImage));

                    // Scaling truncates toward zero, so a 16 by 16 image at scale 1.5 is drawn at
                    // 24 by 24, and at 1.3 at 20 by 20.
                    int imageWidth = (int)(m_imageScale * m_buttonImage.Width);
                    int imageHeight = (int)(m_imageScale * m_buttonImage.Height);

                    Rectangle imageRect;
                    // On the pressed row the image is offset down and right by the system border
                    // width to show a pushed-in button.
                    if (m_bButtonPressed & e.Index == m_buttonIndex)
                        imageRect = new Rectangle(buttonRect.Left + (buttonRect.Width - imageWidth) / 2 + border,
                            buttonRect.Top + (buttonRect.Height - imageHeight) / 2 + border, imageWidth, imageHeight);
                    else
                        imageRect = new Rectangle(buttonRect.Left + (buttonRect.Width - imageWidth) / 2,
                            buttonRect.Top + (buttonRect.Height - imageHeight) / 2, imageWidth, imageHeight);

                    e.Graphics.DrawImage(m_buttonImage, imageRect, 0, 0, m_buttonImage.Width, m_buttonImage.Height,
                        GraphicsUnit.Pixel, attributes);
                }
            }

            Pen pen = new Pen(LineColor);
            e.Graphics.DrawRectangle(pen, buttonRect);
            pen.Dispose();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Items.Count == 0)
                return;

            // Row under the pointer from the scroll position plus whole item heights; with scroll
            // value 3, ItemHeight 16 and Y 40 this gives 3 + 2 = 5.
            int index = m_vScroll.Value + e.Y / ItemHeight;
            if (index >= Items.Count)
                return;

            Rectangle itemRect = ItemRect(index);
            Rectangle buttonRect = new Rectangle(itemRect.Width - m_buttonWidth, itemRect.Top, m_buttonWidth, itemRect.Height);
            Rectangle textRect = new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width - m_buttonWidth, itemRect.Height);

            // Only the text part is passed to the base handler, so pressing a button does not
            // change the selection; a point in neither rectangle is ignored.
            if (textRect.Contains(e.X, e.Y))
            {
                m_bItemPressed = true;
                base.OnMouseDown(e);
            }
            else if (buttonRect.Contains(e.X, e.Y))
            {
                m_buttonIndex = index;
                m_bButtonPressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Rectangle itemRect;

            // Leaving the text area of the selected row clears its Pressed flag so it stops
            // drawing as pressed.
            if (m_bItemPressed & SelectedIndex >= 0)
            {
                itemRect = ItemRect(SelectedIndex);
                Rectangle textRect = new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width - m_buttonWidth, itemRect.Height);
                if (!textRect.Contains(e.X, e.Y))
                {
                    m_bItemPressed = false;
                    ListItem item = Items[SelectedIndex];
                    item.Pressed = false;
                    Invalidate();
                }
            }

            if (m_bButtonPressed & m_buttonIndex >= 0)
            {
                itemRect = ItemRect(m_buttonIndex);
                Rectangle buttonRect = new Rectangle(itemRect.Width - m_buttonWidth, itemRect.Top, m_buttonWidth, itemRect.Height);
                // Leaving the strip cancels the button press, so the following Click raises no
                // ButtonClick.
                if (!buttonRect.Contains(e.X, e.Y))
                {
                    m_bButtonPressed = false;
                    Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_bItemPressed & SelectedIndex >= 0)
            {
                m_bItemPressed = false;
                ListItem item = Items[SelectedIndex];
                item.Pressed = false;
            }

            if (m_bButtonPressed)
            {
                m_buttonIndex = -1;
                m_bButtonPressed = false;
            }

            // Repaints unconditionally so any pressed image offset or item highlight is removed.
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
