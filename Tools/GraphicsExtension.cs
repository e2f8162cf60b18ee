using System.Drawing;
using System.Drawing.Imaging;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// GDI helpers for alpha blending, colour-keyed transparency and rounded rectangles.
    /// </summary>
    public static class GraphicsExtension
    {
        #region Helper Methods

        #region AlphaChannel

        /// <summary>
        /// Blends the whole bitmap onto gx at (x, y) with one constant alpha: 0 draws nothing, 255
        /// is opaque. Both device contexts are released before the image's Graphics is disposed.
        /// </summary>
        public static void DrawAlpha(Graphics gx, Bitmap image, byte transparency, int x, int y)
        {
            using (var gxImage = Graphics.FromImage(image))
            {
                var hdc = gx.GetHdc();
                var hdcImage = gxImage.GetHdc();
                var pBlend = new BlendFunction { BlendOp = 0, BlendFlags = 0, SourceConstantAlpha = transparency, AlphaFormat = 0 };

                GraphicsAPI.AlphaBlend(hdc, x, y, image.Width, image.Height, hdcImage, 0, 0, image.Width, image.Height, pBlend);

                gx.ReleaseHdc(hdc);
                gxImage.ReleaseHdc(hdcImage);
            
            }
        }

        /// <summary>
        /// Captures a fixed 240x320 area of gx, blends an empty bitmap over it at rc, and cuts the
        /// rc area back out. A rounded border is then keyed over it on green, and the result is
        /// drawn with the corner pixel's colour as transparent. Content outside 240x320 is not
        /// captured.
        /// </summary>
        public static void DrawGradientRoundedRectangleAlpha(Graphics gx, Rectangle rc, Color startColorValue, Color endColorValue, Color borderColor, Size size, byte transparency)
        {
            //Create space for the image
            var image = new Bitmap(rc.Width, rc.Height);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);
            //Create rectangle element
            var rect = new Rectangle(0, 0, rc.Width, rc.Height);

            //Create a space for an alpha rendering image
            var alphaImage = new Bitmap(240, 320);
            //Create a graphic element for the image
            var gxAlphaImage = Graphics.FromImage(alphaImage);

            //Fil the space with the right image
            CopyGraphics(gx, gxAlphaImage, 240, 320);
            //Draw the alpha channel
            DrawAlpha(gxAlphaImage, image, transparency, rc.X, rc.Y);

            //Draw the new image on the right rectangle
            gxImage.DrawImage(alphaImage, new Rectangle(0, 0, rc.Width, rc.Height), rc, GraphicsUnit.Pixel);

            //Resize rectangle
            rect.Width -= 1;
            // One pixel smaller so the right and bottom border lines fall inside the bitmap.
            rect.Height -= 1;

            //Draw a rectangle on a picturebox
            var backgroundTemp = ImposeRoundedRectangle(rect, borderColor, size);
            //Create new image attribute
            var attributes = new ImageAttributes();
            //Set color key
            attributes.SetColorKey(Color.Green, Color.Green);
            //Draw rectangle on right image
            gxImage.DrawImage(backgroundTemp, new Rectangle(0, 0, rc.Width, rc.Height), 0, 0, backgroundTemp.Width, backgroundTemp.Height, GraphicsUnit.Pixel, attributes);

            //Draw the new image on the right rectangle
            DrawImageTransparent(gx, image, rc);

            //Cleanup object
            attributes.Dispose();
            backgroundTemp.Dispose();
            // Nothing is disposed if a step throws, because no using or finally is present.
            gxAlphaImage.Dispose();
            alphaImage.Dispose();
            image.Dispose();
            gxImage.Dispose();
        }

        /// <summary>
        /// Copy the right source graphics into the right destination graphics
        /// </summary>
        /// <param name="gxSrc">The source.</param>
        /// <param name="gxDest">The dest.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private static void CopyGraphics(Graphics gxSrc, Graphics gxDest, int width, int height)
        {
            var hdcDest = gxDest.GetHdc();
            var hdcSrc = gxSrc.GetHdc();

            GraphicsAPI.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, TernaryRasterOperations.SRCCOPY);
            gxSrc.ReleaseHdc(hdcSrc);
            gxDest.ReleaseHdc(hdcDest);
        }

        #endregion

        #region TransparentPicture

        /// <summary>
        /// Treats the colour of the bottom-right pixel as transparent. The image must be a Bitmap.
        /// </summary>
        public static void DrawImageTransparent(Graphics gx, Image image, Rectangle destRect)
        {
            //Create new image attribute
            var attributes = new ImageAttributes();
            //Get the right transparent color
            var transparentcolor = GetTransparentColor(image);
            //Set color key
            attributes.SetColorKey(transparentcolor, transparentcolor);
            //Draw the image on the graphics element
            gx.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            //Cleanup object
            attributes.Dispose();
        }

        /// <summary>
        /// Returns a blank bitmap of size rc; the colour arguments are not used.
        /// </summary>
        public static Bitmap GetGradientRectangle(Rectangle rc, Color startColorValue, Color endColorValue)
        {
            //Create space for the image
            var image = new Bitmap(rc.Width, rc.Height);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);
            gxImage.Dispose();

            return image;
        }


        /// <summary>
        /// Throws InvalidCastException for an Image that is not a Bitmap.
        /// </summary>
        private static Color GetTransparentColor(Image image)
        {
            //Get the right transparent color
            return ((Bitmap)image).GetPixel(image.Width - 1, image.Height - 1);
        }

        #endregion

        #region Shapes

        public static void DrawGradientRoundedRectangle(Graphics gx, Rectangle rc, Color startColorValue, Color endColorValue, Color borderColor, Size size)
        {
            var image = GetGradiendRoundedRectangle(new Rectangle(0, 0, rc.Width, rc.Height), startColorValue, endColorValue, borderColor, size);
            DrawImageTransparent(gx, image, rc);
            image.Dispose();
        }

        /// <summary>
        /// Draws the border over a white area with a green inside. Green is then keyed out, so only
        /// the inside becomes see-through; the white corners stay.
        /// </summary>
        public static Bitmap GetGradiendRoundedRectangle(Rectangle rc, Color startColorValue, Color endColorValue, Color borderColor, Size size)
        {
            //Create space for the image
            var image = new Bitmap(rc.Width, rc.Height);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);

            //Create rectangle element
            var rect = rc;

            //Resize rectangle
            rect.Width -= 1;
            rect.Height -= 1;

            //Draw a rectangle on a picturebox
            var backgroundTemp = ImposeRoundedRectangle(rect, borderColor, size);
            //Create new image attribute
            var attributes = new ImageAttributes();
            //Set color key
            attributes.SetColorKey(Color.Green, Color.Green);
            //Draw rectangle on right image
            gxImage.DrawImage(backgroundTemp, rc, 0, 0, backgroundTemp.Width, backgroundTemp.Height, GraphicsUnit.Pixel, attributes);
            backgroundTemp.Dispose();

            //Cleanup object
            attributes.Dispose();
            gxImage.Dispose();
            return image;
        }

        /// <summary>
        /// Uses green as the border colour too, so the border is keyed out along with the inside.
        /// borderColor and the gradient colours are not used.
        /// </summary>
        public static Bitmap GradiendRoundedRectangle2(Rectangle rc, Color startColorValue, Color endColorValue, Color borderColor, Size size)
        {
            //Create space for the image
            var image = new Bitmap(rc.Width, rc.Height);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);

           
            //Create foreground rectangle element
            var rect = rc;

            //Resize rectangle
            rect.Width -= 1;
            rect.Height -= 1;

            //Draw a rectangle on a picturebox
            var backgroundTemp = ImposeRoundedRectangle(rect, Color.Green, size);
            //Create new image attribute
            var attributes = new ImageAttributes();
            //Set color key
            attributes.SetColorKey(Color.Green, Color.Green);
            //Draw rectangle on right image
            gxImage.DrawImage(backgroundTemp, rc, 0, 0, backgroundTemp.Width, backgroundTemp.Height, GraphicsUnit.Pixel, attributes);
            backgroundTemp.Dispose();

            //Cleanup object
            attributes.Dispose();
            gxImage.Dispose();
            return image;
        }

        #endregion

        #region Rounded Rectangle

        /// <summary>
        /// The bitmap is one pixel larger than rc so that the pixels at rc.Right and rc.Bottom fit,
        /// since DrawRectangle-style drawing includes the far edge.
        /// </summary>
        private static Bitmap ImposeRoundedRectangle(Rectangle rc, Color borderColor, Size size)
        {
            //Create space for the image
            var image = new Bitmap(rc.Width + 1, rc.Height + 1);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);

            // The white outside the rounded shape is what callers keep; only the green inside is
            // removed by the colour key.
            gxImage.Clear(Color.White);

            DrawRoundedRectangle(gxImage, borderColor, Color.Green, rc, size);

            //Cleanup
            gxImage.Dispose();
            return image;
        }

        public static void DrawRoundedRectangle(Graphics gx, Color borderColor, Color backColor, Rectangle rc, Size size)
        {
            var pen = new Pen(borderColor);
            DrawRoundedRect(gx, pen, backColor, rc, size);
            pen.Dispose();
        }

        /// <summary>
        /// Fills and outlines a plain rectangle off-screen, then blends it at rc. The outline's
        /// right and bottom edges fall one pixel outside the bitmap.
        /// </summary>
        public static void DrawRectandleAlpha(Graphics gx, Color borderColor, Color backColor, Rectangle rc, byte transparency)
        {
            Bitmap image = new Bitmap(rc.Width, rc.Height);
            Graphics gxImage = Graphics.FromImage(image);

            using (var backBrush = new SolidBrush(backColor))
            {
                gxImage.FillRectangle(backBrush, new Rectangle(0,0, rc.Width, rc.Height));
            }

            using (var pen = new Pen(borderColor))
                gxImage.DrawRectangle(pen, new Rectangle(0, 0, rc.Width, rc.Height));
            DrawAlpha(gx, image, transparency, rc.X, rc.Y);

            image.Dispose();
            gxImage.Dispose();
        }

        public static void DrawRoundedRectangleAlpha(this Graphics gx, Color borderColor, Color backColor, Rectangle rc, Size size, byte transparency)
        {
            var pen = new Pen(borderColor);

            //Create space for the image
            var image = new Bitmap(rc.Width, rc.Height);
            //Create graphics element
            var gxImage = Graphics.FromImage(image);
            //Create rectangle element
            var rect = new Rectangle(0, 0, rc.Width, rc.Height);

            DrawRoundedRect(gxImage, pen, backColor, new Rectangle(0, 0, rc.Width, rc.Height), size);

            //Create a space for an alpha rendering image
            var alphaImage = new Bitmap(240, 320);
            //Create a graphic element for the image
            var gxAlphaImage = Graphics.FromImage(alphaImage);

            //Fil the space with the right image
            CopyGraphics(gx, gxAlphaImage, 240, 320);
            //Draw the alpha channel
            DrawAlpha(gxAlphaImage, image, transparency, rc.X, rc.Y);

            //Draw the new image on the right rectangle
            gxImage.DrawImage(alphaImage, new Rectangle(0, 0, rc.Width, rc.Height), rc, GraphicsUnit.Pixel);

            //Resize rectangle
            rect.Width -= 1;
            rect.Height -= 1;

            //Draw a rectangle on a picturebox
            var backgroundTemp = ImposeRoundedRectangle(rect, borderColor, size);
            //Create new image attribute
            var attributes = new ImageAttributes();
            //Set color key
            attributes.SetColorKey(Color.Green, Color.Green);
            //Draw rectangle on right image
            gxImage.DrawImage(backgroundTemp, new Rectangle(0, 0, rc.Width, rc.Height), 0, 0, backgroundTemp.Width, backgroundTemp.Height, GraphicsUnit.Pixel, attributes);

            //Draw the new image on the right rectangle
            DrawImageTransparent(gx, image, rc);

           

            //Cleanup object
            attributes.Dispose();
            backgroundTemp.Dispose();
            gxAlphaImage.Dispose();
            alphaImage.Dispose();
            image.Dispose();
            gxImage.Dispose();
        }

        /// <summary>
        /// Draws four corner ellipses of the given size joined by edge lines, then fills an octagon
        /// through the points where the lines meet the corners. Example: rc 0,0,100x40 with size
        /// 10x10 gives a top edge from x=5 to x=95.
        /// </summary>
        public static void DrawRoundedRect(Graphics g, Pen p, Color backColor, Rectangle rc, Size size)
        {
            var pts = new Point[8];

            //top line
            pts[0].X = rc.Left + size.Width / 2;
            // The polygon is inset by 1 on the top and left so its fill does not cover the border
            // lines drawn there.
            pts[0].Y = rc.Top + 1;
            pts[1].X = rc.Right - size.Width / 2;
            pts[1].Y = rc.Top + 1;

            //right line
            pts[2].X = rc.Right;
            pts[2].Y = rc.Top + size.Height / 2;
            pts[3].X = rc.Right;
            pts[3].Y = rc.Bottom - size.Height / 2;

            //bottom line
            pts[4].X = rc.Right - size.Width / 2;
            pts[4].Y = rc.Bottom;
            pts[5].X = rc.Left + size.Width / 2;
            pts[5].Y = rc.Bottom;

            //left line
            pts[6].X = rc.Left + 1; ;
            pts[6].Y = rc.Bottom - size.Height / 2;
            pts[7].X = rc.Left + 1; ;
            pts[7].Y = rc.Top + size.Height / 2;

            // The fill brush is created before the corners are drawn and is disposed only at the
            // end.
            var brush = new SolidBrush(backColor);
            //top line
            g.DrawLine(p,
                rc.Left + size.Width / 2,
                rc.Top,
                rc.Right - size.Width / 2,
                rc.Top);
            //top right corner
            g.FillEllipse(brush,
                rc.Right - size.Width,
                rc.Top,
                size.Width,
                size.Height);
            g.DrawEllipse(p,
                rc.Right - size.Width,
                rc.Top,
                size.Width,
                size.Height);

            //right line
            g.DrawLine(p,
                rc.Right,
                rc.Top + size.Height / 2,
                rc.Right,
                rc.Bottom - size.Height / 2);
            //bottom right corner
            g.FillEllipse(brush,
                rc.Right - size.Width,
                rc.Bottom - size.Height,
                size.Width,
                size.Height);
            g.DrawEllipse(p,
                rc.Right - size.Width,
                rc.Bottom - size.Height,
                size.Width,
                size.Height);

            //bottom line
            g.DrawLine(p,
                rc.Right - size.Width / 2,
                rc.Bottom,
                rc.Left + size.Width / 2,
                rc.Bottom);
            //bottom left corner
            g.FillEllipse(brush,
                rc.Left,
                rc.Bottom - size.Height,
                size.Width,
                size.Height);
            g.DrawEllipse(p,
                rc.Left,
                rc.Bottom - size.Height,
                size.Width,
                size.Height);

            //left line
            g.DrawLine(p,
                rc.Left,
                rc.Bottom - size.Height / 2,
                rc.Left,
                rc.Top + size.Height / 2);
            //top left corner
            g.FillEllipse(brush,
                rc.Left,
                rc.Top,
                size.Width,
                size.Height);
            g.DrawEllipse(p,
                rc.Left,
                rc.Top,
                size.Width,
                size.Height);

            //Fill the inside
            g.FillPolygon(brush, pts);
            brush.Dispose();
        }
        #endregion
        #endregion
    }
}
