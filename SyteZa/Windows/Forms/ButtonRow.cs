using System.Collections;
using System.Drawing;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// One row of KeyBoard keys. Key i sits at left + i * (ButtonWidth + RowSpace), top, so changing
    /// a size lays the whole row out again.
    /// </summary>
    public class ButtonRow
    {
        private ArrayList m_buttons;
        private int m_left;
        private int m_top;
        private int m_rowSpace;
        private int m_buttonWidth;
        private int m_buttonHeight;

        public ButtonRow(string[] labels, int left, int top)
        {
            m_buttons = new ArrayList();
            m_left = left;
            m_top = top;
            m_buttonWidth = 20;
            m_buttonHeight = 20;

            foreach (string label in labels)
                m_buttons.Add(new KeyButton(label));

            InitButtons();
        }

        public ArrayList Buttons
        {
            get { return m_buttons; }
        }

        public int RowSpace
        {
            get { return m_rowSpace; }
            set { m_rowSpace = value; InitButtons(); }
        }

        public int ButtonWidth
        {
            get { return m_buttonWidth; }
            set { m_buttonWidth = value; InitButtons(); }
        }

        public int ButtonHeight
        {
            get { return m_buttonHeight; }
            set { m_buttonHeight = value; InitButtons(); }
        }

        /// <summary>
        /// Appends a key after the last one.
        /// </summary>
        public void Add(string label)
        {
            m_buttons.Add(new KeyButton(label));
            InitButtons();
        }

        /// <summary>
        /// Recomputes every key's bounds from the row's position and sizes.
        /// </summary>
        public void InitButtons()
        {
            for (int i = 0; i < m_buttons.Count; i++)
                ((KeyButton)m_buttons[i]).Bounds = new Rectangle(m_left + i * (m_buttonWidth + m_rowSpace), m_top, m_buttonWidth, m_buttonHeight);
        }
    }
}
