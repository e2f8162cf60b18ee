/*
 * Unit tests for three custom WinForms controls and for theme lookup by name. A tap is simulated
 * by passing left-button down and up messages straight to a control's protected WndProc through
 * reflection, so the control's own mouse handling runs as it would for a real tap. The keyboard
 * test instead shows a real form and pumps Application.DoEvents, so that focus changes and any
 * posted input are processed.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using Xunit;

namespace DraroDor.Tests
{
    public class ControlsTests
    {
        private const int WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202;

        // Delivers a left-button window message to the control, as a tap on it would.
        private static void Mouse(Control c, int msg, int x, int y)
        {
            // The low word of lParam carries x and the high word carries y, so (10, 45) packs to
            // 45 × 65536 + 10. wParam 1 marks the left button as held, which is set only on
            // button-down. Reading Handle creates the window handle if it does not exist yet.
            Message m = Message.Create(c.Handle, msg, (IntPtr)(msg == WM_LBUTTONDOWN ? 1 : 0), (IntPtr)((y << 16) | x));
            // WndProc is protected, so it is found by reflection and invoked on this instance. The
            // Message struct is boxed into the argument array.
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { m });
        }

        /// <summary>
        /// Down and then up at the same point, which the controls treat as one complete tap.
        /// </summary>
        private static void Tap(Control c, int x, int y)
        {
            Mouse(c, WM_LBUTTONDOWN, x, y);
            Mouse(c, WM_LBUTTONUP, x, y);
        }

        /// <summary>
        /// A 16×16 bitmap of one solid colour, so a drawn pixel shows which image was painted.
        /// </summary>
        private static Bitmap Filled(Color color)
        {
            var b = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(b)) g.Clear(color);
            return b;
        }

        [Fact]
        public void CustomListBoxSelectsTappedRowBeforeMouseDownAndScrolls()
        {
            var list = new CustomListBox { Size = new Size(200, 100), ItemHeight = 20 };
            int changed = 0, seenInMouseDown = -2;
            list.SelectedIndexChanged += (s, e) => changed++;
            list.MouseDown += (s, e) => seenInMouseDown = list.SelectedIndex;
            list.BeginUpdate(); // filled as frmUserSelection does
            for (int i = 0; i < 10; i++) list.Items.Add(new ListItem { Text = "row" + i });
            // An int added directly is expected to be wrapped in an item whose Text is its string
            // form and whose TagObj is the value itself, as checked further down.
            list.Items.Add(42);
            list.SelectedIndex = 9; // scrolled into view: rows 5..9 of the 5 visible
            list.EndUpdate();
            // Five 20-pixel rows fit in 100 pixels, so bringing row 9 to the bottom gives TopIndex
            // 9 − 5 + 1 = 5. Ten rows then need the scroll bar.
            Assert.Equal(5, list.TopIndex);
            Assert.True(list.ScrollBar.Visible);

            // y 45 falls in visible row 45 / 20 = 2, and TopIndex 5 turns that into item 7. The
            // MouseDown handler already sees 7, so the selection changes before MouseDown is
            // raised. changed is 2 because it also counts the earlier selection of row 9.
            Tap(list, 10, 45); // third visible row
            Assert.Equal(7, list.SelectedIndex);
            Assert.Equal(7, seenInMouseDown);
            Assert.Equal(2, changed);

            // Eleven items and five visible rows allow a top of at most 11 − 5 = 6.
            list.TopIndex = 100; // clamped: the last page stays in view
            Assert.Equal(6, list.TopIndex);
            // y 85 is visible row 4, which is item 6 + 4 = 10, the wrapped int.
            Tap(list, 10, 85);
            Assert.Equal(10, list.SelectedIndex);
            Assert.Equal("42", list.Items[10].Text);
            Assert.Equal(42, list.Items[10].TagObj);

            // Clearing drops the selection to −1 and raises one more change, the fourth after the
            // selections of rows 9, 7 and 10.
            list.Items.Clear();
            Assert.Equal(-1, list.SelectedIndex);
            Assert.Equal(4, changed);
        }

        [Fact]
        public void ImageButtonClicksOnTapAndDrawsDisabledImageWhenDisabled()
        {
            var button = new ImageButton { Size = new Size(40, 40), ImageOnly = true, Image = Filled(Color.Red), DisabledImage = Filled(Color.Blue) };
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            Tap(button, 20, 20);
            Assert.Equal(1, clicks);
            // Pressed at the centre and released at x 60, outside the 40-pixel width, so no second
            // click is counted.
            Mouse(button, WM_LBUTTONDOWN, 20, 20);
            Mouse(button, WM_LBUTTONUP, 60, 20); // released off the button
            Assert.Equal(1, clicks);

            var bitmap = new Bitmap(40, 40);
            // The centre pixel is expected to come from Image while the button is enabled, and
            // from DisabledImage once it is disabled.
            button.DrawToBitmap(bitmap, new Rectangle(0, 0, 40, 40));
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
            button.Enabled = false;
            button.DrawToBitmap(bitmap, new Rectangle(0, 0, 40, 40));
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
        }

        [Fact]
        public void ThemeManagerFindsThemeBySettingValue()
        {
            // The constructor takes the name of the current theme.
            var themes = new ThemeManager("DarkBlueTheme"); // the ColorTheme setting's default
            Assert.IsType<DarkBlueTheme>(themes.CurrentTheme());
            // The name is taken from the theme at index 3 of the manager's list, which is expected
            // to be YellowGreyTheme.
            themes.CurrentThemeName = themes[3].Name; // what frmGeneralPreferences stores
            Assert.IsType<YellowGreyTheme>(themes.CurrentTheme());
            // An unknown name falls back to DefaultTheme instead of failing.
            themes.CurrentThemeName = "NoSuchTheme";
            Assert.IsType<DefaultTheme>(themes.CurrentTheme());
        }

        [Fact]
        public void KeyBoardTypesPressedKeyIntoFocusedTextBox()
        {
            // The form is shown so that handles, layout and focus behave as they do at run time.
            using (var form = new Form { ClientSize = new Size(240, 260) })
            {
                var text = new TextBox { Bounds = new Rectangle(0, 0, 240, 20) };
                var keyboard = new KeyBoard { Bounds = new Rectangle(0, 30, 240, 200) };
                form.Controls.Add(text);
                form.Controls.Add(keyboard);
                // Assigning KeyMap builds the rows of key buttons for the English alphabet layout,
                // and the checks below walk them.
                keyboard.KeyMap = new LanguageMap("en", KeyboardLayout.Alphabet);
                form.Show();
                // The 30 symbols fill their last row: the command keys take a row of their own, inside the keyboard.
                foreach (ButtonRow row in keyboard.Rows)
                    foreach (KeyButton b in row.Buttons)
                        Assert.True(keyboard.ClientRectangle.Contains(b.Bounds), b.Text + " " + b.Bounds);
                text.Focus();
                // DoEvents lets the focus change be processed before the tap.
                Application.DoEvents();

                KeyButton key = null;
                foreach (ButtonRow row in keyboard.Rows)
                    foreach (KeyButton b in row.Buttons)
                        if (b.Text == "b") key = b;
                // Key bounds are in the keyboard's client coordinates, the same ones the tap
                // message carries, so this hits the middle of the "b" key. If no key reads "b",
                // key stays null and this line throws.
                Tap(keyboard, key.Bounds.Left + key.Bounds.Width / 2, key.Bounds.Top + key.Bounds.Height / 2);
                // Several DoEvents passes give any posted keystroke time to reach the text box.
                for (int i = 0; i < 10; i++) Application.DoEvents();

                Assert.Equal("b", text.Text);
                // Focus stays in the text box, so a tap on the keyboard does not take focus from
                // it.
                Assert.True(text.Focused);
            }
        }
    }
}
