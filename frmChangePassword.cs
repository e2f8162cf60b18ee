/*
 * A password change screen for the operator, built on SettingsForm. The constructor fills the
 * whole screen and drops the designer menu, and the base class gets its menu buttons from
 * GetMenuItems. RealignControls lays out the rows from the form width and the app's border offset.
 * The button handler checks the three text boxes in order and, only if all pass, calls
 * App.Instance.ChangePassword. Focus handlers show the soft input panel while a text box is being
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using MiteVo.NordaRel.TC.Mitevo.DriverClient;
using System.Drawing;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmChangePassword : SettingsForm
    {
        public frmChangePassword()
        {
            InitializeComponent();

            Size = Screen.PrimaryScreen.Bounds.Size;

            // The designer assigns mainMenu1, so it is cleared here; menu buttons come from
            // GetMenuItems instead.
            Menu = null;

            Strings.Translate(this, "AppName");
        }

        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            List<MenuButtonInfo> menu = new List<MenuButtonInfo>()
            {
                new MenuButtonInfo(){Image = Images.Back, Command = MenuCommands.GoBack, Text = Strings.StrBack},
                new MenuButtonInfo(){Command = MenuCommands.GoToOrders, Text = Strings.StrOrders, Image = Images.Orders},
                new MenuButtonInfo(){Command = MenuCommands.GoToBourse, Text = Strings.StrOrdersBourse, Image = Images.Bourse},
                new MenuButtonInfo(){Command = MenuCommands.GoToMessages, Text = Strings.StrMessages, Image = Images.Messages},
            };

            // The set-location button is added only when working without GPS is allowed.
            if (App.Instance.AllowWorkWithoutGps)
                menu.Add(new MenuButtonInfo() { Image = Images.SetLocation, Command = MenuCommands.GoToSetLocation, Text = Strings.StrSetLocation });

            return menu;
        }

        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            // Back returns to the personal settings form instead of using the base behaviour;
            // every other command goes to the base class.
            if (command == MenuCommands.GoBack)
            {
                App.Instance.FormStack.Push(typeof(frmPersonalSettings).FullName, true);
            }
            else
                base.OnMenuItemSelected(command, clientStatus);
        }

        public override void RealignControls()
        {
            int borderOffset = App.Instance.BorderOffset;

            // Half the height difference centres a label against its text box; if the label is
            // taller the result is negative, so it is clamped to 0.
            int shift = (txtOldPassword.Height - lblOldPassword.Height) / 2;
            if (shift < 0) shift = 0;

            lblOldPassword.TextAlign = ContentAlignment.MiddleLeft;
            // Example: Width 240, border offset 5, label width 107 gives x = (240-107-120-5)/2 =
            // 4, and the text box then starts at 4+107+5 = 116 with width 120.
            lblOldPassword.Bounds = new Rectangle((Width - lblOldPassword.Width - Width / 2 - borderOffset) / 2, 3 * borderOffset + shift, lblOldPassword.Width, lblOldPassword.Height);
            txtOldPassword.Bounds = new Rectangle(lblOldPassword.Right + borderOffset, 3 * borderOffset, Width / 2, txtOldPassword.Height);

            lblNewPassword.TextAlign = ContentAlignment.MiddleLeft;
            // The x is lblOldPassword.Right minus this label's width, so the label's right edge
            // lines up with the row above.
            lblNewPassword.Bounds = new Rectangle(lblOldPassword.Right - lblNewPassword.Width, txtOldPassword.Bottom + borderOffset + shift, lblNewPassword.Width, lblNewPassword.Height);
            txtNewPassword.Bounds = new Rectangle(lblNewPassword.Right + borderOffset, txtOldPassword.Bottom + borderOffset + shift, Width / 2, txtNewPassword.Height);

            lblNewPasswordConfirm.TextAlign = ContentAlignment.MiddleLeft;
            lblNewPasswordConfirm.Bounds = new Rectangle(lblNewPassword.Right - lblNewPasswordConfirm.Width, txtNewPassword.Bottom + borderOffset + shift, lblNewPasswordConfirm.Width, lblNewPasswordConfirm.Height);
            txtNewPasswordConfirm.Bounds = new Rectangle(lblNewPasswordConfirm.Right + borderOffset, txtNewPassword.Bottom + borderOffset + shift, Width / 2, txtNewPasswordConfirm.Height);

            // The button is one border offset lower than the rows are spaced, and its width is two
            // fifths of the form (96 at width 240).
            btnChangePassword.Bounds = new Rectangle((Width - btnChangePassword.Width) / 2, txtNewPasswordConfirm.Bottom + 2 * borderOffset, 2 * Width / 5, btnChangePassword.Height);
        }

        /// <summary>
        /// Смена пароля оператора
        /// </summary>
        private void btnChangePassword_Click(object sender, EventArgs e)
        {
            // Only an exactly empty field counts as missing; the first failed check shows its
            // message and stops.
            if (txtOldPassword.Text == string.Empty)
            {
                App.ShowMessageBox(Strings.StrInputCurrentPassword, Strings.StrPasswordChangeError);
                return;
            }

            if (txtNewPassword.Text == string.Empty)
            {
                App.ShowMessageBox(Strings.StrInputNewPassword, Strings.StrPasswordChangeError);
                return;
            }

            if (txtNewPassword.Text != txtNewPasswordConfirm.Text)
            {
                App.ShowMessageBox(Strings.StrPasswordsAreNotEquals, Strings.StrPasswordChangeError);
                return;
            }

            App.Instance.ChangePassword(txtOldPassword.Text, txtNewPassword.Text);
        }

        private void TextBoxGotFocus(object sender, EventArgs e)
        {
            SIP.Enabled = true;
        }

        private void TextBoxLostFocus(object sender, EventArgs e)
        {
            SIP.Enabled = false;
        }

        private void frmChangePassword_Click(object sender, EventArgs e)
        {
            // Clicking the form background hides the input panel.
            SIP.Enabled = false;
        }
    }
}
