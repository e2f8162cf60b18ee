/*
 * Holds the colors, image index, pressed and selected flags, text and two tag values of one list
 * entry, each as a plain property over a backing field, and uses its text as its string form.
 */
using System.Drawing;

namespace SyteZa.Windows.Forms
{
    public class ListItem
    {
        private Color _BackColor;

        private Color _ForeColor;

        private Color _LineColor;

        private int _ImageIndex;

        private bool _Pressed;

        private bool _Selected;

        private string _Text;

        private int _Tag;        

        private object tag;

        /// <summary>
        /// BackColor is left unset, so it stays Color.Empty, while ImageIndex starts at -1, outside
        /// any zero-based index.
        /// </summary>
        public ListItem()
        {
            this.ForeColor = SystemColors.WindowText;
            this.LineColor = SystemColors.WindowFrame;
            this.ImageIndex = -1;
            this.Pressed = false;
            this.Text = "";
            this.Selected = false;
            this.Tag = 0;
        }

        public Color BackColor { get => _BackColor; set => _BackColor = value; }

        public Color ForeColor { get => _ForeColor; set => _ForeColor = value; }

        public Color LineColor { get => _LineColor; set => _LineColor = value; }

        public int ImageIndex { get => _ImageIndex; set => _ImageIndex = value; }

        public bool Pressed { get => _Pressed; set => _Pressed = value; }

        public bool Selected { get => _Selected; set => _Selected = value; }

        public string Text { get => _Text; set => _Text = value; }

        public int Tag { get => _Tag; set => _Tag = value; }

        /// <summary>
        /// Separate from the integer Tag, this object tag starts null.
        /// </summary>
        public object TagObj { get => tag; set => tag = value; }

        /// <summary>
        /// Returns an empty string for a new item, or null if Text was set to null.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }
    }
}
