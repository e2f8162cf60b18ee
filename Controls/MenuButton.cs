/*
 * Renders a WinForms menu button into three cached bitmaps for the normal, pressed and disabled
 * states, and OnPaint only copies the bitmap that matches Enabled and the pressed flag.
 * CreateImages builds each bitmap through CreateButtonImage, which fills the corners, draws a
 * rounded body, places the image scaled by ImageScale and draws the text, wrapping words through
 * NormalizeStrings when they do not fit. The Image and colour setters and the resize, text and
 * enabled-change overrides rebuild the bitmaps and then invalidate, while mouse down and up only
 * toggle the pressed flag. Rendering exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Tools;
using Mitevo.Common.Diagnostics;


namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public sealed class MenuButton : Control, IDisposable
    {
        private Image buttonImage;

        public bool Selected { get; set; }
        public Image Image
        {
            get
            {
                return buttonImage;
            }
            set
            {
                buttonImage = value;

                // Create new images for pressed/normal states
                CreateImages();
                Invalidate(); // Update after image change
            }
        }
        public Image ImageDisabled { get; set; }

        public MenuCommands Command { get; set; }

        public bool IsHeader { get; set; }
        Color normalColor;        

        #region Extended Properties
        public Color PressedColor
        {
            get
            {
                return pressedColor;
            }
            set
            {
                pressedColor = value;
                CreateImages();
                Invalidate();
            }
        }

        public Color NormalColor
        {
            get
            {
                return normalColor;
            }
            set
            {
                normalColor = value;
                CreateImages();
                Invalidate();
            }
        }
        #endregion Extended Properties
        Color pressedColor;
        bool pressed;

        private Image NormalImage { get; set; }

        private Image PressedImage { get; set; }
        private Image DisabledImage { get; set; }

        private bool Pressed
        {
            get { return pressed; }
            set
            {
                pressed = value;
            }
        }

        /// <summary>
        /// Setting this does not rebuild the bitmaps, so a new scale shows only after the next
        /// rebuild, such as an Image change or a resize; unset it is 0, which draws the image at
        /// zero size and reserves no text space.
        /// </summary>
        public float ImageScale { get; set; }




        /// <summary>
        /// Each step below rebuilds the bitmaps through CreateImages or OnResize; while Width or
        /// Height is still zero the Bitmap constructor throws, CreateImages only logs it, and the
        /// images stay null so OnPaint draws nothing.
        /// </summary>
        public MenuButton()
        {
            Pressed = false;
            Selected = false;
            IsHeader = false;

            CreateImages();
            Height = 40;
            PressedColor = Color.Gainsboro;
            Command = MenuCommands.None;
        }


        /// <summary>
        /// Builds one full-size state bitmap; background fills the rounded body, and disabled
        /// selects ImageDisabled, so a disabled bitmap with no ImageDisabled has no image and gives
        /// the text the full width.
        /// </summary>
        private Image CreateButtonImage(Color background, bool disabled)
        {
            Image buttonImage = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(buttonImage))
            {
                // This colour shows only outside the rounded corners; headers get square corners,
                // so their body covers it completely.
                g.FillRectangle(new SolidBrush(IsHeader ? Color.FromArgb(74, 74, 74) : Color.White), 0, 0, Width, Height);
                GraphicsExtension.DrawRoundedRectangle(g, background, background, new Rectangle(0, 0, Width-1, Height-1), IsHeader ? new Size(0, 0) : new Size(10, 10));

                int imgSpacing = 0;
                if (Image != null)
                {
                    Image im = disabled ? ImageDisabled : Image;
                    if (im != null)
                    {
                        // Worked example: a 32 px wide image at scale 0.75 gives imgSpacing 24,
                        // which is also how far the text is pushed right.
                        imgSpacing = (int)(im.Width * ImageScale);
                        int imgHeight = (int)(im.Height * ImageScale);
                        // Without text the image is centred, e.g. Width 100 and imgSpacing 24 give
                        // x = 38; with text it sits 5 px from the left edge.
                        Rectangle position = string.IsNullOrEmpty(Text) ? new Rectangle((Width - imgSpacing) / 2, (Height - imgHeight) / 2, imgSpacing, imgHeight)
                                             : new Rectangle(5, (Height - imgHeight) / 2, imgSpacing, imgHeight);

                        GraphicsExtension.DrawImageTransparent(g, im, position);
                    }
                }
                if (string.IsNullOrEmpty(Text))
                    return buttonImage;

                StringFormat sf = new StringFormat() { LineAlignment = StringAlignment.Center, Alignment=StringAlignment.Center };
                Font font;
                Rectangle textRectangle;

                if (IsHeader)
                {
                    // Header text spans the whole button and ignores the image width.
                    font = new Font("Tahoma", 14, FontStyle.Bold);
                    textRectangle = new Rectangle(0, 0, Width, Height);
                }
                else
                {
                    font = new Font("Tahoma", 10, FontStyle.Bold);
                    textRectangle = new Rectangle(3 + imgSpacing, 0, Width - 3 -imgSpacing, Height);
                }

                // Backslash, newline and space all count as word breaks.
                string[] splitText = Text.Split(new char[] {'\\', '\n', ' ' });
                // A single word, or text whose full measured width fits, is drawn once centred in
                // the text rectangle.
                if (splitText.Length == 1 || g.MeasureString(Text, font).ToSize().Width < textRectangle.Width)
                {
                    g.DrawString(Text, font, new SolidBrush(IsHeader ? Color.White : Color.Black), textRectangle, sf);

                    return buttonImage;
                }

                splitText = NormalizeStrings(g, font, splitText, textRectangle.Width);

                // Lines share the height evenly with integer division: Height 40 and 3 lines give
                // 13 px bands at y = 0, 13 and 26.
                int tHeight = textRectangle.Height/splitText.Length;
                int y = textRectangle.Y;
                for (int i = 0; i < splitText.Length; i++)
                {
                    Rectangle tRectangle = textRectangle;
                    tRectangle.Height = tHeight;
                    y = textRectangle.Y + tHeight * i;
                    tRectangle.Y = y;

                    g.DrawString(splitText[i], font, new SolidBrush(IsHeader ? Color.White : Color.Black), tRectangle, sf);
                }
            }

            return buttonImage;
        }

        /// <summary>
        /// Packs words greedily into lines no wider than maxWidth; each added word is prefixed with
        /// a space, so the first line starts with one, and a first word wider than maxWidth emits
        /// an empty line before it.
        /// </summary>
        static string[] NormalizeStrings(Graphics g, Font font, string[] strings, int maxWidth)
        {
            List<string> normalized = new List<string>();
            string line = string.Empty;
            for (int i = 0; i < strings.Length; i++)
            {
                string s = strings[i];
                // Example: "Open", "new", "trip" where only "Open new" fits produce " Open new"
                // and then "trip".
                if (g.MeasureString(line + " " + s, font).ToSize().Width < maxWidth)
                {
                    line += " " + s;
                }
                else
                {
                    normalized.Add(line);
                    line = s;
                }
                // The pending line is flushed on the last word, since the loop only adds a line
                // when a word overflows.
                if (i == strings.Length - 1)
                    normalized.Add(line);
            }
            return normalized.ToArray();
        }

        /// <summary>
        /// Creates pressed/normal images on demand
        /// </summary>
        private void CreateImages()
        {
            // All three new bitmaps are built before any old one is disposed, so a failure while
            // drawing leaves the previous set in place.
            try
            {
                // Create pressed / normal images
                Image newNormal = CreateButtonImage(IsHeader ? Color.FromArgb(74, 74, 74) : NormalColor, false);
                Image newPressed = CreateButtonImage(IsHeader ? Color.FromArgb(74, 74, 74) : PressedColor, false);
                // The disabled state uses NormalColor even for headers, unlike the two bitmaps
                // above.
                Image newDisabled = CreateButtonImage(NormalColor, true);
                if (NormalImage != null)
                    NormalImage.Dispose();
                if (PressedImage != null)
                    PressedImage.Dispose();
                if (DisabledImage != null)
                    DisabledImage.Dispose();
                NormalImage = newNormal;
                PressedImage = newPressed;
                DisabledImage = newDisabled;
            }
            catch (Exception e)
            {
                ApplicationLog.LogException(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // With no bitmaps nothing is drawn at all, because the background is not painted
            // either.
            if (PressedImage == null || NormalImage == null)
                return;
            try
            {
                // When disabled, the disabled bitmap wins over the pressed state; if it is
                // missing, the normal or pressed bitmap is drawn instead.
                if (!Enabled && DisabledImage != null)
                    e.Graphics.DrawImage(DisabledImage, 0, 0);
                else
                    e.Graphics.DrawImage(Pressed ? PressedImage : NormalImage, 0, 0);
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
        }

        /// <summary>
        /// The cached bitmap covers the whole control, so no background is painted first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Do nothing       
        }

        /// <summary>
        /// Only the pressed look is cleared here; Selected stays true.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Drop pressed display
            Pressed = false;
            Invalidate();

            base.OnMouseUp(e);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // Display pressed image
            try
            {
                Pressed = true;
                // Selected is set on every press and nothing in this class clears it.
                Selected = true;

                Invalidate();
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The bitmaps are sized to Width and Height when built, so a new size needs new bitmaps.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Create images on resize
                CreateImages();
                Invalidate();
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
            base.OnResize(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                CreateImages();
                Invalidate();
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
            base.OnTextChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            try
            {
                CreateImages();
                Invalidate();
            }
            catch (Exception exception)
            {
                ApplicationLog.LogException(exception);
            }
            base.OnEnabledChanged(e);
        }
        #region IDisposable

        /// <summary>
        /// Explicit interface implementation: it runs only through an IDisposable reference such as
        /// a using statement, while calling Dispose() on a MenuButton-typed reference runs the
        /// inherited Component.Dispose instead.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (NormalImage != null)
                NormalImage.Dispose();
            if (PressedImage != null)
                PressedImage.Dispose();
        }

        #endregion
    }
}
