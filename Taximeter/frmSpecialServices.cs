/*
 * Shows one checkbox per special service, sorted by LocalName and labelled as name, value and
 * either "%" or "руб.", in a scrolling panel; a null array leaves the panel empty. Each box keeps
 * its SpecialService in Tag and writes every toggle straight back to that object's Checked, so the
 * objects passed in carry the user's choices after Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SyteZa.MiteVo.Tariffs2;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    public partial class frmSpecialServices : Form {
        public frmSpecialServices(SpecialService[] services) {
            this.InitializeComponent();
            Fill(services);
        }

        void Fill(IEnumerable<SpecialService> services) {
            if (services == null) return;
            var currentTop = 0;
            foreach (var item in services.OrderBy (item => item.LocalName)) {
                var check = new CheckBox() {
                    Text = string.Format("{0}: {1}{2}", item.LocalName, item.Value, item.Percentage ? "%" : "руб."),
                    Top = currentTop,
                    Left = 5,
                    Width = 300,
                    Tag = item,
                    Checked = item.Checked
                };
                // Reads the service back from the sender's Tag, so one handler serves every box.
                check.CheckStateChanged += delegate(object sender, EventArgs args) {
                    ((SpecialService)((CheckBox)sender).Tag).Checked = ((CheckBox)sender).Checked;
                };
                this.panel1.Controls.Add(check);
                currentTop += 20;
            }
        }
        void Button1Click(object sender, EventArgs e) {
            Close();
        }
    }
}
