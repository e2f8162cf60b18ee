using System.Collections.Generic;
using System.Drawing;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// Measuring and word-wrapping text for the owner-drawn rows.
    /// </summary>
    public static class StringMeasureUtils
    {
        /// <summary>
        /// Size of the text drawn in the font given (by default the default control font, that of
        /// the rows' labels) within bounds.Width: word-wrapped, or on one line when singleLine is set.
        /// </summary>
        public static Size GetStringSize(Graphics g, string text, Rectangle bounds, bool singleLine, Font font = null)
        {
            font = font ?? System.Windows.Forms.Control.DefaultFont;
            {
                if (string.IsNullOrEmpty(text))
                    return new Size(0, font.Height);
                if (singleLine)
                    return g.MeasureString(text, font).ToSize();
                var rows = SplitByWidth(g, text, font, bounds.Width);
                int width = 0;
                foreach (var row in rows)
                    width = System.Math.Max(width, (int)g.MeasureString(row, font).Width);
                return new Size(width, rows.Length * font.Height);
            }
        }

        /// <summary>
        /// Splits the text into rows no wider than width: whole words while they fit, a word longer
        /// than a row is cut. Line breaks in the text start new rows.
        /// </summary>
        public static string[] SplitByWidth(Graphics g, string text, Font font, int width)
        {
            var rows = new List<string>();
            foreach (var line in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                string row = string.Empty;
                foreach (var word in line.Split(' '))
                {
                    string candidate = row.Length == 0 ? word : row + " " + word;
                    if (g.MeasureString(candidate, font).Width <= width)
                    {
                        row = candidate;
                        continue;
                    }
                    if (row.Length > 0)
                        rows.Add(row);
                    row = word;
                    // A word wider than the row is cut where it stops fitting.
                    while (row.Length > 1 && g.MeasureString(row, font).Width > width)
                    {
                        int n = row.Length - 1;
                        while (n > 1 && g.MeasureString(row.Substring(0, n), font).Width > width)
                            n--;
                        rows.Add(row.Substring(0, n));
                        row = row.Substring(n);
                    }
                }
                rows.Add(row);
            }
            return rows.ToArray();
        }
    }
}
