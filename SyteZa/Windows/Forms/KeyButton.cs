using System.Drawing;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// One key of a KeyBoard: its label, its place in the keyboard and its pressed state.
    /// </summary>
    public class KeyButton
    {
        public KeyButton(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public Rectangle Bounds { get; set; }

        public bool Selected { get; set; }

        public Image Image { get; set; }

        public Image ImageDown { get; set; }
    }
}
