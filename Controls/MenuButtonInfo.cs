/*
 * Holds the state of one menu button: its image, text, area, command, pressed/selected/header
 * flags, colours and a ClientStatus; nothing here draws the button or reacts to it.
 */
using System.Drawing;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public class MenuButtonInfo
    {
        public bool Pressed { get; set; }
        public Image Image { get; set; }
        public string Text { get; set; }
        public Rectangle Rect { get; set; }
        public MenuCommands Command { get; set; }
        public bool Selected {
            get;
            set; }
        public Color BackColor { get; set; }
        public Color TextColor { get; set; }

        public Color PressedColor { get; set; }
        public bool HeaderButton { get; set; }

        public ClientStatus ClientStatus { get; set; }

        /// <summary>
        /// Defaults give a plain button: no command or image, empty text, no flags set, black text
        /// on white, Gainsboro when pressed, and the New client status.
        /// </summary>
        public MenuButtonInfo()
        {
            this.Command = MenuCommands.None;
            this.Image = null;
            this.Text = string.Empty;
            this.Pressed = false;
            this.Selected = false;
            this.HeaderButton = false;

            this.BackColor = Color.White;
            this.TextColor = Color.Black;
            this.PressedColor = Color.Gainsboro;
            this.ClientStatus = ClientStatus.New;
        }
    }
}
