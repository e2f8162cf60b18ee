using System.Drawing;
using System.Drawing.Imaging;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// Drawing helpers of the control library: images are colour-keyed, so one colour of the
    /// image is left undrawn.
    /// </summary>
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Draws the image stretched into destRect with the colour of its bottom-right pixel left
        /// out.
        /// </summary>
        public static void DrawImageTransparent(this Graphics g, Image image, Rectangle destRect)
        {
            DrawImageTransparent(g, image, destRect, CornerColor(image));
        }

        /// <summary>
        /// Draws the image stretched into destRect with transparentColor left out.
        /// </summary>
        public static void DrawImageTransparent(this Graphics g, Image image, Rectangle destRect, Color transparentColor)
        {
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorKey(transparentColor, transparentColor);
                g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// The colour of a bitmap's bottom-right pixel, which the images use as their background;
        /// Magenta for an image that is not a bitmap.
        /// </summary>
        public static Color CornerColor(Image image)
        {
            Bitmap bitmap = image as Bitmap;
            return bitmap != null ? bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1) : Color.Magenta;
        }
    }
}
