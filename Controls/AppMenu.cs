/*
 * Shows a borderless pop-up menu of buttons along the bottom of the primary screen, paints the
 * buttons itself and reports the one the user taps. The constructor parks the form as a one-pixel
 * strip at the screen bottom. Callers add MenuButtonInfo items, then ShowMenu sizes the form to
 * one row (fewer than four buttons) or two rows and shows it. OnPaint recomputes every button's
 * Rect on each paint, and mouse handling hit-tests those Rects: a press marks a button, and the
 * release raises OnItemSelected and closes the form. F1 or losing focus also closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public class AppMenu : Form
    {
        /// <summary>
        /// Вызывается при выборе пункта меню.
        /// </summary>
        public event Action<MenuCommands, ClientStatus> OnItemSelected;
        /// <summary>
        /// Raises OnItemSelected only when a handler is attached, so a menu with no subscribers
        /// does not throw on release.
        /// </summary>
        private void InvokeOnItemSelected(MenuCommands command, ClientStatus clientStatus)
        {
            if (OnItemSelected != null)
            {
                OnItemSelected(command, clientStatus);
            }
        }

        /// <summary>
        /// Base height of one button row in pixels, multiplied by AppInstance.ScreenScale before
        /// use.
        /// </summary>
        private const int CommandHeight = 120;


        /// <summary>
        /// Массив кнопок с описанием.
        /// </summary>
        List<MenuButtonInfo> buttons = new List<MenuButtonInfo>();



        public AppMenu()
        {
            InitializeComponent();
            // Переводим форму
            Strings.Translate(this, "AppName");
            // задаём положение окна.
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.None;
            ControlBox = false;
            StartPosition = FormStartPosition.Manual;
            // Full screen width but only one pixel tall at the very bottom until ShowMenu gives
            // the form its real height.
            Bounds = new Rectangle(0,Screen.PrimaryScreen.Bounds.Height - 1, Screen.PrimaryScreen.Bounds.Width, 1);
        }

        public AppMenu(IEnumerable<MenuButtonInfo> infos)
            :this()
        {
            this.AddCommands(infos);
        }

        public MenuCommands SelectedCommand
        {
            get
            {
                // Returns the first button flagged Selected, or the default MenuCommands value
                // when nothing has been pressed.
                return buttons.Where(button => button.Selected).Select(button => button.Command).FirstOrDefault();
            }
        }

        public ClientStatus SelectedClientStatus
        {
            get
            {
                return buttons.Where(button => button.Selected).Select(button => button.ClientStatus).FirstOrDefault();
            }
        }

        /// <summary>
        /// Показать меню. Все кнопки добавленные до вызоова этой функции попадут в указанный диапазон кнопок.
        /// </summary>
        public void ShowMenu()
        {
            // With no buttons the form is not shown, so OnPaint never divides by a zero button
            // count.
            if (buttons.Count <= 0)
            {
                return;
            }
            // кнопки можно будет разместить на одном или на двух уровнях
            var screenRect = Screen.PrimaryScreen.Bounds;
            var commandHeight = (int)(CommandHeight * AppInstance.ScreenScale);
            // Example: with ScreenScale 2 the row is 240 pixels, and five buttons need two rows,
            // so the form is 480 high and its top sits 480 above the screen bottom. Width keeps
            // the screen width set in the constructor.
            Bounds = new Rectangle(0, screenRect.Height - (commandHeight * ((buttons.Count < 4) ? 1 : 2)), Width, commandHeight * ((buttons.Count < 4) ? 1 : 2));
            Show();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AppMenu
            // 

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Добавление команд в список кнопок.
        /// </summary>
        public void AddCommands(IEnumerable<MenuButtonInfo> infos)
        {
            buttons.AddRange(infos);
        }

        /// <summary>
        /// Добавление команды в список кнопок.
        /// </summary>
        public void AddCommand(MenuButtonInfo info)
        {
            this.AddCommands(new[] { info });
        }

        /// <summary>
        /// Цвет порпзрачности для прорисовки кнопок.
        /// </summary>
        private static Color GetTransparentColor(Image image)
        {
            var bitmap = (Bitmap)image;
            // The bottom-right pixel is taken as the transparent key color, and the cast requires
            // the image to be a Bitmap.
            return bitmap.GetPixel(image.Width - 1, image.Height - 1);
        }
        /// <summary>
        /// Отрисовка прозрачного изображения.
        /// </summary>
        public static void DrawTransparentImage(Graphics g, Image image, Rectangle destRect)
        {
            var attributes = new System.Drawing.Imaging.ImageAttributes();
            var transparentColor = GetTransparentColor(image);
            // Equal low and high keys make only that exact color transparent.
            attributes.SetColorKey(transparentColor, transparentColor);
            // Draw the image.
            g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            attributes.Dispose();
        }
        private static void DrawMenuButton(Graphics g, MenuButtonInfo button)
        {
            var r = button.Rect;
            g.FillRectangle(new SolidBrush(button.Pressed ? button.PressedColor : button.BackColor), r);
            g.DrawRectangle(new Pen(Color.DarkGray), r);

            int textShift = 5;
            if (button.Image != null)
            {
                var width = (int)(button.Image.Width * AppInstance.ScreenScale);
                var height = (int)(button.Image.Height * AppInstance.ScreenScale);
                var destRect = new Rectangle(r.X + (r.Width - width) / 2, r.Y + 5, width, height);
                DrawTransparentImage(g, button.Image, destRect);
                // With an image, the text area starts below the image's scaled height.
                textShift = height;
            }
            if (!string.IsNullOrEmpty(button.Text))
            {
                // Without an image the text uses the whole button. Otherwise it gets the space
                // under the image, with 3-pixel side margins.
                var fixedRectangle = button.Image == null ? button.Rect : new Rectangle(r.X + 3, r.Y + textShift + 5, r.Width - 6, r.Height - textShift - 9);
                var sf = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center };
                var font = new Font("Tahoma", 10, FontStyle.Regular); ;
                string text = button.Text;
                if (button.Image != null)
                {
                    var stringSize = g.MeasureString(text, font).ToSize();
                    // Each pass cuts four characters and appends three dots, so the text shrinks
                    // by one character per pass. For example, "Settings" becomes "Sett...", then
                    // "Set...", until it fits the width.
                    while (stringSize.Width > fixedRectangle.Width)
                    {
                        text = text.Remove(text.Length - 4, 4);
                        text += "...";
                        stringSize = g.MeasureString(text, font).ToSize();
                    }
                }
                else
                {
                    // Spaces become line breaks, so the words stack one per line.
                    text = text.Replace(' ', '\n');
                    sf = new StringFormat { Alignment = StringAlignment.Center };
                    // The new format has no vertical centering, so the block is shifted down by
                    // half the unused height.
                    fixedRectangle.Offset(0, (int)(fixedRectangle.Height - g.MeasureString(text, font).Height) / 2);
                }
                g.DrawString(text, font, new SolidBrush(button.TextColor), fixedRectangle, sf);
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(Color.White), ClientRectangle);
            int buttonWidth;
            if (buttons.Count < 4)
            {
                // Equal widths with integer division, so any remainder pixels stay blank on the
                // right. Example: 480 wide and 3 buttons give 160 each.
                buttonWidth = Width / buttons.Count;
                for (var i = 0; i < buttons.Count; i++)
                {
                    buttons[i].Rect = new Rectangle(i * buttonWidth, 0, buttonWidth, ClientRectangle.Height);
                    DrawMenuButton(e.Graphics, buttons[i]);
                }
            }
            else
            {
                // Number of buttons on the top row; the rest go to the bottom row. 4 gives 2+2, 5
                // gives 2+3, 6 gives 3+3 and 7 gives 4+3.
                var ReverseOrderButtonsCount = buttons.Count == 4 ? 2 : buttons.Count - 3;
                for (var i = 0; i < buttons.Count; i++)
                {
                    buttonWidth = Width / ((i >=ReverseOrderButtonsCount) ? buttons.Count - ReverseOrderButtonsCount : ReverseOrderButtonsCount);
                    // Bottom-row buttons are positioned by their index within that row. The top
                    // row starts at y=1 and the bottom row at half the height plus one.
                    buttons[i].Rect = new Rectangle(buttonWidth * ((i >= ReverseOrderButtonsCount) ? i - ReverseOrderButtonsCount : i), (i >= ReverseOrderButtonsCount) ? ClientRectangle.Height / 2 + 1 : 1, buttonWidth, ClientRectangle.Height / 2);
                    DrawMenuButton(e.Graphics, buttons[i]);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the first button under the pointer is marked, because of the break.
            foreach (var button in buttons.Where(button => button.Rect.Contains(e.X, e.Y)))
            {
                button.Pressed = true;
                button.Selected = true;
                this.Invalidate();
                break;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release anywhere reports the button marked on press, then closes the menu. With no
            // pressed button nothing happens.
            foreach (var button in buttons.Where(button => button.Pressed))
            {
                button.Pressed = false;
                this.Invalidate();
                this.InvokeOnItemSelected(SelectedCommand, SelectedClientStatus);
                Close();
                break;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            var keys = e.KeyData;
            // По кнопке F1 закрываем
            if (keys == Keys.F1)
                Close();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Closes the menu when focus leaves it, except while the form is being or has been
            // disposed.
            if (!Disposing && !IsDisposed) Close();
        }
    }
}
