using System.Drawing;
using System.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    /// <summary>
    /// Portrait taximeter view for screens taller than wide: the landscape view with its controls laid out
    /// for a 272x480 design size. Presenter pushes display text through the write-only properties and
    /// listens to the events; the form itself never computes fares.
    /// </summary>
    public class frmVerticalViewTaximetr : frmHorizontalViewTaximetr, IViewTaximetr
    {
        public new string FullNameType
        {
            get { return typeof(frmVerticalViewTaximetr).FullName; }
        }

        public frmVerticalViewTaximetr()
        {
            Name = "frmVerticalViewTaximetr";
            WindowState = FormWindowState.Normal;
            ClientSize = new Size(272, 480);
            Controls["lblMinOrderCost"].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls["lblCostMin"].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls["lblTotalCost"].Font = new Font("Tahoma", 48F, FontStyle.Regular);
            Place("lblCostKm", 3, 0, 266, 20);
            Place("lblCostMin", 3, 20, 266, 20);
            Place("lblMinOrderCost", 3, 40, 266, 20);
            Place("lblTotalCost", 0, 70, 272, 80);
            Place("labelTransfer", 3, 160, 266, 20);
            Place("panel1", 22, 190, 227, 83);
            Place("btnStart", 13, 360, 50, 50);
            Place("btnStop", 209, 360, 50, 50);
            Place("buttonStatus", 64, 425, 144, 40);
            Place("buttonOK", 84, 425, 103, 27);

            // Fills the whole device screen instead of the 272x480 design size.
            Size = Screen.PrimaryScreen.Bounds.Size;
            WindowState = FormWindowState.Maximized;
        }

        private void Place(string control, int x, int y, int width, int height)
        {
            Controls[control].Bounds = new Rectangle(x, y, width, height);
        }
    }
}
