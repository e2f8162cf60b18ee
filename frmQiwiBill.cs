#region

using System;
using System.Drawing;
using System.Windows.Forms;
using Mitevo.Common.WindowsForms;
using SyteZa.MiteVo;
using Mitevo.Common.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Diagnostics;
using MiteVo.DRABETRO.DriverClient.Sound;
using MiteVo.DRABETRO.DriverClient.Storage.Marshalling;
using MiteVo.DRABETRO.DriverClient.Terminal;
using MiteVo.DRABETRO.DriverClient.Exceptions;

#endregion

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmQiwiBill : StackableForm
    {
        public frmQiwiBill()
        {
            components = null;
            InitializeComponent();

            // Sized to the whole screen so the dialog covers the terminal display regardless of
            // the designer size.
            this.Size = Screen.PrimaryScreen.Bounds.Size;
            Menu = null;

            Strings.Translate(this, "AppName");
        }

        public override void UpdateData()
        {
        }

        private void btnSendQiwiBill_Click(object sender, EventArgs e)
        {
            bool status = false;
            Double amount = 0;
            try
            {
                amount = Convert.ToDouble(txtAmount.Text);
                status = true;
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
             
            // An unparsable amount (empty or non-numeric text) is logged and leaves status false;
            // zero or negative parsed values are also rejected, so only a positive amount reaches
            // the server.
            if (status == true)
                if (amount <= 0)
                    status = false;

                if (status == false)
                {
                    App.ShowMessageBox(Strings.MsgIncorrectBillAmount, Strings.StrError);
                }
                else
                {
                    // The bill is sent before the form closes; the orders list is pushed only
                    // after CloseForm, so the dialog never stays under it on the stack.
                    App.Instance.SendQiwiBillToServer(amount);
                    CloseForm();
                    App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);

                }
      
            }

        private void btnCancelQiwiBill_Click(object sender, EventArgs e)
        {
            CloseForm();
            App.Instance.FormStack.Push(typeof(frmOrders).FullName, true);
        }

        #region SipHandling

        private void txtPhone_GotFocus(object sender, EventArgs e)
        {
            // The on-screen keyboard is shown only while a text field has focus and hidden again
            // when it loses focus.
            SIP.Enabled = true;
        }

        private void txtAmount_GotFocus(object sender, EventArgs e)
        {
            SIP.Enabled = true;
        }


        private void txtPhone_LostFocus(object sender, EventArgs e)
        {
            SIP.Enabled = false;
        }

        private void txtAmount_LostFocus(object sender, EventArgs e)
        {
            SIP.Enabled = false;
        }

        #endregion
    }
}
