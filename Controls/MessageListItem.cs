/*
 * A list row for one message: the MessageItem is kept in Tag, and the row shows a picture at the
 * left, scaled from 48 pixels, and a label with the message text. The constructor sets Tag, builds
 * the text and the child controls, then hooks the picture's painting, and OnResize places the
 * label beside the picture. The context menu is built for each message, and the chosen command
 * goes to the orders form or to the local play and delete helpers. Exceptions in these handlers
 * are logged and not passed on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using SyteZa.DORLELIO.Client.Desktop;
using MiteVo.DRABETRO.DriverClient.Tools;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    public class MessageListItem : ContainerListItem
    {
        private PictureBox picMessage;
        private Label labelMessageContent;

        public MessageItem Message
        {
            // The cast gives null while Tag is null and throws if Tag holds anything that is not a
            // MessageItem.
            get { return (MessageItem)Tag; }
        }

        private PictureBox PicMessage
        {
            get { return picMessage; }
            set { picMessage = value; }
        }

        private Label LabelMessageContent
        {
            get { return labelMessageContent; }
            set { labelMessageContent = value; }
        }

        private bool IsVoiceFileExist
        {
            get
            {
                // Gives false when there is no message. With Description "17" it checks
                // DataPath\Temp\Messages\vm17.wav. PlayVoiceMessage and OnRemove build the same
                // path, so all three must change together.
                return Message != null
                           ? System.IO.File.Exists(App.Instance.DataPath + "\\Temp\\Messages\\vm" +
                                                   Message.Description + ".wav")
                           : false;
            }
        }

        public MessageListItem(MessageItem message, Image image)
        {
            // Tag must be set first because Message reads it on the next line. Outgoing messages
            // get the Strings.StrFor prefix.
            Tag = message;
            ItemText = string.Format((message.Incoming ? "" : Strings.StrFor) + "{0}: {1}", Message.Description,
                                     Message.Message);
            // InitializeContainer copies ItemText into the label, so the text has to be built
            // before this call.
            InitializeContainer();
            if (PicMessage != null)
            {
                PicMessage.Paint += PicMessagePaint;
                PicMessage.Image = image;
            }
        }

        private void InitializeContainer()
        {
            BackColor = Color.White;
            Location = new Point(Bounds.X, Bounds.Y);
            Size = new Size(Bounds.Width, Bounds.Height);

            this.PicMessage = new PictureBox
                                  {
                                      Location = new Point(3, 3),
                                      Size = new Size((int)(48 * AppInstance.ScreenScale), (int)(48 * AppInstance.ScreenScale)),
                                      Visible = true,
                                  };

            // At ScreenScale 1 this is 3 + 48 + 5 = 56.
            WidthCorrection = PicMessage.Right + 5;
            this.LabelMessageContent = new Label { Visible = true, Text = ItemText, Font = App.Instance.MessageFont };

            Controls.Add(PicMessage);
            Controls.Add(LabelMessageContent);
        }

        private void PicMessagePaint(object sender, PaintEventArgs e)
        {
            // The image's bottom-right pixel becomes the transparent colour, so the cleared
            // BackColor shows through it.
            e.Graphics.Clear(BackColor);
            GraphicsExtension.DrawImageTransparent(e.Graphics, PicMessage.Image, PicMessage.ClientRectangle);
        }

        private void PlayVoiceMessage()
        {
            try
            {
                // An empty Description or a missing file plays nothing and raises no error.
                if (string.IsNullOrEmpty(Message.Description)) return;
                string path = App.Instance.DataPath + "\\Temp\\Messages\\vm" + Message.Description + ".wav";
                if (System.IO.File.Exists(path)) App.Instance.PlaySoundFile(path);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        public void OnRemove()
        {
            try
            {
                if (string.IsNullOrEmpty(Message.Description)) return;
                string path = App.Instance.DataPath + "\\Temp\\Messages\\vm" + Message.Description + ".wav";
                // Removing the row also deletes its voice file, if one exists, and failures are
                // only logged.
                if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // The null check is needed because InitializeContainer sets Size before it creates the
            // children, which can raise this event early. At width 240 and scale 1 the label
            // starts at x 56 and is 187 wide.
            if (this.LabelMessageContent != null && this.PicMessage != null)
                this.LabelMessageContent.Bounds = new Rectangle(this.PicMessage.Right + 5, 5,
                                                                Width - PicMessage.Width - 5, Height - 4);
        }

        protected override IEnumerable<MenuButtonInfo> GetContextMenuItems()
        {
            // The menu order is: show, play (only for a voice message whose file exists), answer
            // or resend, remove, clear all.
            var menuItems = new List<MenuButtonInfo>
                                {
                                    new MenuButtonInfo {Command = MenuCommands.ShowInfo, Text = Strings.StrShowMessage}
                                };
            if (Message.IsVoiceMessage && IsVoiceFileExist)
                menuItems.Add(new MenuButtonInfo { Command = MenuCommands.PlayMessage, Text = Strings.StrPlayMessage });
            if (Message.Incoming)
            {
                menuItems.Add(new MenuButtonInfo { Command = MenuCommands.AnswerMessage, Text = Strings.StrAnswer });
            }
            else
            {
                menuItems.Add(new MenuButtonInfo { Command = MenuCommands.ResendMessage, Text = Strings.StrResend });
            }
            menuItems.AddRange(
                new[]
                    {
                        new MenuButtonInfo {Command = MenuCommands.RemoveMessage, Text = Strings.StrRemoveMessage},
                        new MenuButtonInfo {Command = MenuCommands.ClearList, Text = Strings.StrRemoveAllMessages},
                    });
            return menuItems;
        }

        protected override void OnMenuItemSelected(MenuCommands command, object tag)
        {
            try
            {
                // The orders form is read once and used by the clear, remove, answer and resend
                // commands.
                var orders = App.Instance.OrdersForm;
                switch (command)
                {
                    case MenuCommands.ShowInfo:
                        InvokeOnItemDoubleClick();
                        break;
                    case MenuCommands.ClearList:
                        orders.RemoveAllMessages();
                        break;
                    case MenuCommands.PlayMessage:
                        PlayVoiceMessage();
                        break;
                    case MenuCommands.RemoveMessage:
                        orders.DeleteMessage(this);
                        break;
                    case MenuCommands.AnswerMessage:
                        // An answer is written as a new message: the recipients, then the keyboard.
                        orders.ResendMessage(string.Empty, new byte[0]);
                        break;
                    case MenuCommands.ResendMessage:
                        // The active driver and dispatcher lists are requested before
                        // ResendMessage is called with the original text and an empty byte array.
                        App.Instance.GetActiveDrivers();
                        App.Instance.GetActiveDispatchers();
                        orders.ResendMessage(Message.Message, new byte[0]);
                        break;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // Invalidate requests a repaint after every colour change.
                Invalidate();
            }
        }
    }
}
