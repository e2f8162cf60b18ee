using System;

namespace SyteZa.Windows.Forms
{
    public delegate void ButtonClickEventHandler(object sender, ButtonClickEventArgs e);

    /// <summary>
    /// Names the KeyBoard key that was clicked.
    /// </summary>
    public class ButtonClickEventArgs : EventArgs
    {
        private KeyButton m_button;

        public ButtonClickEventArgs(KeyButton button)
        {
            m_button = button;
        }

        public KeyButton Button
        {
            get { return m_button; }
        }
    }
}
