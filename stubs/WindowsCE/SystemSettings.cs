// Stand-in for Microsoft.WindowsCE.Forms.SystemSettings (.NET Compact Framework).
// Declares no ScreenOrientation type of its own: it answers with System.Windows.Forms.ScreenOrientation.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public static class SystemSettings
    {
        /// <summary>
        /// The display's rotation from its portrait position: Angle0 when the primary screen is taller
        /// than wide (or square), Angle90 when it lies in landscape.
        /// </summary>
        public static ScreenOrientation ScreenOrientation
        {
            get
            {
                var b = Screen.PrimaryScreen.Bounds;
                return b.Height >= b.Width ? ScreenOrientation.Angle0 : ScreenOrientation.Angle90;
            }
        }
    }
}
