/*
 * Shows a vertical list of text rows, each wrapped to the available width and optionally led by a
 * scaled icon. Every change to the rows, the size or the font measures all rows again into a table
 * of row tops. Painting and tap hit-testing both read that table, shifted by the scroll bar's
 * value. The scroll bar appears only when the rows are taller than the control.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Tools;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    /// <summary>
    /// Owner-drawn list whose rows wrap their text over as many lines as it needs, each with an
    /// optional icon on the left. A tap selects the row under it (SelectedObject) and raises Click.
    /// </summary>
    public class MultiLineListBox : Control
    {
        private const int ItemPadding = 4;

        /// <summary>
        /// Layout and painting cast every row to MultilineListBoxItem, so rows must be of that
        /// type; AddItem wraps anything else.
        /// </summary>
        private readonly ItemCollection m_items;
        private readonly VScrollBar m_scroll;
        /// <summary>
        /// Running row offsets: entry i is the top of row i in unscrolled content coordinates, and
        /// the last entry is the total height. The array starts empty, so painting and hit-testing
        /// do nothing until the first layout.
        /// </summary>
        private int[] m_tops = new int[0];
        private int m_totalHeight;
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        private int m_selectedIndex = -1;

        public MultiLineListBox()
        {
            m_items = new ItemCollection(this);
            m_scroll = new VScrollBar { Dock = DockStyle.Right, Visible = false, SmallChange = 10 };
            // Scrolling only moves the drawing offset, so a repaint is enough and no re-measure is
            // needed.
            m_scroll.ValueChanged += (s, e) => Invalidate();
            Controls.Add(m_scroll);
            BackColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The rows: MultilineListBoxItem objects.
        /// </summary>
        public IList Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// The row tapped last, or null.
        /// </summary>
        public object SelectedObject
        {
            get { return m_selectedIndex >= 0 && m_selectedIndex < m_items.Count ? m_items[m_selectedIndex] : null; }
        }

        /// <summary>
        /// Adds a row; any object other than a MultilineListBoxItem is shown by its text.
        /// </summary>
        public void AddItem(object item)
        {
            m_items.Add(item as MultilineListBoxItem ?? new MultilineListBoxItem(Convert.ToString(item)));
        }

        /// <summary>
        /// For example, a scale of 1.5 gives 48 pixels.
        /// </summary>
        private int IconSize
        {
            get { return (int)(32 * AppInstance.ScreenScale); }
        }

        /// <summary>
        /// Subtracts the scroll bar, padding on both sides, and the icon column if there is one,
        /// with a floor of 10. For example, width 240 with a 16-pixel bar and a 32-pixel icon gives
        /// 240-16-8-32-4 = 180.
        /// </summary>
        private int TextWidth(MultilineListBoxItem item)
        {
            int width = ClientSize.Width - (m_scroll.Visible ? m_scroll.Width : 0) - 2 * ItemPadding;
            return Math.Max(10, item.Icon != null ? width - IconSize - ItemPadding : width);
        }

        /// <summary>
        /// Measures every row again and shows the scroll bar when the rows are taller than the list.
        /// </summary>
        private void UpdateLayout()
        {
            // Drops a selection that points past a shortened list.
            if (m_selectedIndex >= m_items.Count)
                m_selectedIndex = -1;
            using (Graphics g = CreateGraphics())
            {
                // Showing or hiding the scroll bar changes the text width, and so the wrapping and
                // row heights. The second pass measures again under the new visibility, and the
                // loop stops once the visibility agrees with the measured total.
                for (int pass = 0; pass < 2; pass++)
                {
                    m_tops = new int[m_items.Count + 1];
                    for (int i = 0; i < m_items.Count; i++)
                    {
                        var item = (MultilineListBoxItem)m_items[i];
                        // A row's height is its wrapped line count times the font height, raised
                        // to the icon size when there is an icon. Padding is then added above and
                        // below. For example, 3 lines at 13 pixels give 39, and 39 + 8 = 47.
                        int height = StringMeasureUtils.SplitByWidth(g, item.Text ?? string.Empty, Font, TextWidth(item)).Length * Font.Height;
                        if (item.Icon != null)
                            height = Math.Max(height, IconSize);
                        m_tops[i + 1] = m_tops[i] + height + 2 * ItemPadding;
                    }
                    m_totalHeight = m_tops[m_items.Count];
                    bool scroll = m_totalHeight > ClientSize.Height;
                    if (scroll == m_scroll.Visible)
                        break;
                    m_scroll.Visible = scroll;
                }
            }
            m_scroll.Minimum = 0;
            // A LargeChange equal to the visible height, with Maximum at total-1, lets the scroll
            // value reach exactly total minus client height. At that value the last row sits at
            // the bottom.
            m_scroll.LargeChange = Math.Max(1, ClientSize.Height);
            m_scroll.Maximum = Math.Max(0, m_totalHeight - 1);
            // Clamps the value after the content shrinks, so no empty space shows below the last
            // row.
            if (m_scroll.Value > Math.Max(0, m_totalHeight - ClientSize.Height))
                m_scroll.Value = Math.Max(0, m_totalHeight - ClientSize.Height);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Before the handle exists, layout waits for OnHandleCreated.
            if (IsHandleCreated)
                UpdateLayout();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateLayout();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (IsHandleCreated)
                UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            int offset = m_scroll.Visible ? m_scroll.Value : 0;
            int right = ClientSize.Width - (m_scroll.Visible ? m_scroll.Width : 0);
            using (var textBrush = new SolidBrush(ForeColor))
            using (var selectedBrush = new SolidBrush(SystemColors.Highlight))
            using (var selectedTextBrush = new SolidBrush(SystemColors.HighlightText))
            using (var linePen = new Pen(Color.Gainsboro))
            {
                for (int i = 0; i < m_items.Count && i + 1 < m_tops.Length; i++)
                {
                    var rect = new Rectangle(0, m_tops[i] - offset, right, m_tops[i + 1] - m_tops[i]);
                    // Rows lying wholly outside the visible area are skipped.
                    if (rect.Bottom < 0 || rect.Top > ClientSize.Height)
                        continue;
                    var item = (MultilineListBoxItem)m_items[i];
                    bool selected = i == m_selectedIndex;
                    if (selected)
                        g.FillRectangle(selectedBrush, rect);
                    int x = ItemPadding;
                    if (item.Icon != null)
                    {
                        g.DrawImage(item.Icon, new Rectangle(x, rect.Y + ItemPadding, IconSize, IconSize));
                        x += IconSize + ItemPadding;
                    }
                    // The text is split again with the same width used in layout, so the drawn
                    // lines match the measured height.
                    var lines = StringMeasureUtils.SplitByWidth(g, item.Text ?? string.Empty, Font, TextWidth(item));
                    for (int l = 0; l < lines.Length; l++)
                        g.DrawString(lines[l], Font, selected ? selectedTextBrush : textBrush, x, rect.Y + ItemPadding + l * Font.Height);
                    g.DrawLine(linePen, 0, rect.Bottom - 1, right, rect.Bottom - 1);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Converts the tap to content coordinates so it can be compared with the row tops.
            int y = e.Y + (m_scroll.Visible ? m_scroll.Value : 0);
            // A tap below the last row clears the selection.
            m_selectedIndex = -1;
            for (int i = 0; i < m_items.Count && i + 1 < m_tops.Length; i++)
            {
                if (y >= m_tops[i] && y < m_tops[i + 1])
                {
                    m_selectedIndex = i;
                    break;
                }
            }
            Invalidate();
            // The base call comes after the selection update, so MouseDown handlers already see
            // the new SelectedObject.
            base.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (m_scroll.Visible)
                m_scroll.Value = Math.Max(0, Math.Min(m_scroll.Value - e.Delta / 4, m_totalHeight - ClientSize.Height));
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// The rows; every change lays the list out again.
        /// </summary>
        private class ItemCollection : CollectionBase
        {
            private readonly MultiLineListBox m_owner;

            public ItemCollection(MultiLineListBox owner)
            {
                m_owner = owner;
            }

            public object this[int index]
            {
                get { return List[index]; }
            }

            public int Add(object item)
            {
                return List.Add(item);
            }

            protected override void OnInsertComplete(int index, object value) { Changed(); }
            protected override void OnRemoveComplete(int index, object value) { Changed(); }
            protected override void OnClearComplete() { Changed(); }

            /// <summary>
            /// Relayout waits for the handle, because measuring needs a Graphics from
            /// CreateGraphics.
            /// </summary>
            private void Changed()
            {
                if (m_owner.IsHandleCreated)
                    m_owner.UpdateLayout();
            }
        }
    }
}
