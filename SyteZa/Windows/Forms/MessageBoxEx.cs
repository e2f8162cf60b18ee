using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// A message box whose buttons carry the given captions instead of the standard ones, e.g.
    /// YesNo with "Город"/"Трансфер": buttonTexts[i] labels the i-th button of the set and the
    /// button still returns its standard DialogResult. Missing captions keep the result's name.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, string[] buttonTexts, Form owner)
        {
            DialogResult[] results = Results(buttons);
            using (Form form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                if (owner != null)
                    form.Font = owner.Font;

                const int margin = 10;
                int left = margin;
                Icon image = IconOf(icon);
                if (image != null)
                {
                    PictureBox picture = new PictureBox();
                    picture.Image = image.ToBitmap();
                    picture.Bounds = new Rectangle(margin, margin, image.Width, image.Height);
                    form.Controls.Add(picture);
                    left = picture.Right + margin;
                }

                int textWidth = owner != null ? Math.Max(150, owner.ClientSize.Width * 3 / 4 - left) : 300;
                Label label = new Label();
                label.Text = text;
                label.AutoSize = false;
                using (Graphics g = label.CreateGraphics())
                    label.Size = Size.Ceiling(g.MeasureString(text, form.Font, textWidth));
                label.Location = new Point(left, margin);
                form.Controls.Add(label);

                int top = Math.Max(label.Bottom, image != null ? margin + image.Height : 0) + margin;
                int x = margin;
                for (int i = 0; i < results.Length; i++)
                {
                    Button button = new Button();
                    button.Text = buttonTexts != null && i < buttonTexts.Length && buttonTexts[i] != null ? buttonTexts[i] : results[i].ToString();
                    button.DialogResult = results[i];
                    button.AutoSize = true;
                    button.Location = new Point(x, top);
                    form.Controls.Add(button);
                    x = button.Right + margin;
                    if (i == (int)defaultButton / 0x100)
                        form.AcceptButton = button;
                    if (results[i] == DialogResult.Cancel)
                        form.CancelButton = button;
                }

                form.ClientSize = new Size(Math.Max(label.Right, x - margin) + margin, top + form.Controls[form.Controls.Count - 1].Height + margin);
                return form.ShowDialog(owner);
            }
        }

        private static DialogResult[] Results(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Hand: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Exclamation: return SystemIcons.Warning;
                case MessageBoxIcon.Asterisk: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
