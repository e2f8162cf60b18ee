using System;
using System.Drawing;
using System.Windows.Forms;

using SyteZa;
using SyteZa.Fonts;
using SyteZa.Configuration;
using SyteZa.Windows.Forms;
using SyteZa.Printing;
using SyteZa.Printing.Printers;
using SyteZa.Printing.Printers.PCL;
using SyteZa.Printing.Printers.Zebra;
using SyteZa.WindowsMobile.Forms;
using SyteZa.MiteVo.Data;
using Microsoft.WindowsCE.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Summary description for frmHardwareButtonsPreferences.
	/// </summary>
	public class frmHardwareButtonsPreferences : StackableForm
	{
        #region Components
        private System.ComponentModel.IContainer components;
        private SyteZa.Windows.Forms.ImageButton buttonBack;
        private SyteZa.Windows.Forms.ImageButton buttonReset;
        private SyteZa.Windows.Forms.SeparateLabel labelSelectButton;
        private System.Windows.Forms.ListView lsvButtons;
        private System.Windows.Forms.ColumnHeader clmButton;
        private System.Windows.Forms.ColumnHeader clmAction;
        private System.Windows.Forms.ComboBox cmbButtonAction;
        private System.Windows.Forms.ImageList imageList;
        private SyteZa.Windows.Forms.ImageButton buttonDone;
        private SyteZa.Windows.Forms.SeparateLabel labelAssignAction;
        #endregion        

        #region Init.
        public frmHardwareButtonsPreferences()
		{			
			this.components = null;

			InitializeComponent();

            // Use full screen, even though Windows thinks this is standard form
            this.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;

            float scale = AppInstance.ScreenScale;

            this.buttonBack.Image = Images.ArrowBack;
            this.buttonBack.ImageScale = scale;
            // The back button is shown only up to WM 5.0. Later versions do not show it.
            this.buttonBack.Visible = (AppInstance.WmVersion > WmVersion.WM5) ? false : true;
            
			Strings.Translate(this, "AppName");
		}
        #endregion

        #region Methods

        public override void OnColorThemeChanged(object sender)
        {
             this.buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
		{
			if (Visible)
			{
				int borderWidth = App.Instance.BorderWidth;
				int statusBarHeight = App.Instance.StatusBarHeight;
                int borderOffset = App.Instance.BorderOffset;
				float scale = AppInstance.ScreenScale;

				int gap = (int)(3 * scale);

				if (this.Height > this.Width)
				{
					int width = this.Width - 2 * borderOffset;
        			
					labelSelectButton.Bounds = new Rectangle(borderOffset, 0, width, labelSelectButton.Height);
					// The list takes the height left over once the status bar, two labels, the
					// combo box, the reset button, the gaps and the borders are taken away. This
					// also covers labelAssignAction, which is assumed to be as tall as
					// labelSelectButton.
					lsvButtons.Bounds = new Rectangle(borderOffset, labelSelectButton.Bottom, width, this.Height - statusBarHeight - 2 - 2 * gap - 2 * borderOffset - cmbButtonAction.Height - buttonReset.Height - 2 * labelSelectButton.Height);
					// The action column fills the rest of the width. The 4 pixels taken off leave
					// room for the list's frame.
					lsvButtons.Columns[1].Width = this.Width - 2 * borderOffset - lsvButtons.Columns[0].Width - 4;
					labelAssignAction.Bounds = new Rectangle(borderOffset, lsvButtons.Bottom + gap, width, labelAssignAction.Height);
					cmbButtonAction.Bounds = new Rectangle(borderOffset, labelAssignAction.Bottom + gap, width, cmbButtonAction.Height);					
					buttonReset.Location = new Point(borderOffset,cmbButtonAction.Bottom + gap);
					buttonDone.Location = new Point(this.Width - borderOffset - buttonDone.Width,cmbButtonAction.Bottom + borderOffset);


				}
				else
				{
					int width = this.Width - 2 * borderOffset;
        			
					labelSelectButton.Bounds = new Rectangle(borderOffset, 0, width, labelSelectButton.Height);
					lsvButtons.Bounds = new Rectangle(borderOffset, labelSelectButton.Bottom, width, this.Height - statusBarHeight - 2 - 2 * gap - 2 *borderOffset - cmbButtonAction.Height - buttonReset.Height - 2 * labelSelectButton.Height);
					lsvButtons.Columns[1].Width = this.Width - 2 * borderOffset - lsvButtons.Columns[0].Width - 4;
					labelAssignAction.Bounds = new Rectangle(borderOffset, lsvButtons.Bottom + gap, width, labelAssignAction.Height);
					// In landscape the combo box spans only 70% of the width, for example 224 px
					// of a 320 px width.
					cmbButtonAction.Bounds = new Rectangle(borderOffset, labelAssignAction.Bottom + gap, 
						(int)(0.7 * width), cmbButtonAction.Height);					
					buttonReset.Location = new Point(borderOffset,cmbButtonAction.Bottom + gap);
					buttonDone.Location = new Point(this.Width - borderOffset - buttonDone.Width,cmbButtonAction.Bottom + borderOffset);
				}

				// The back button sits in the status bar strip at the bottom of the form, below
				// its border.
				buttonBack.Bounds = new Rectangle(4, this.Height - statusBarHeight + borderWidth, 
					buttonBack.Width, statusBarHeight - borderWidth);
			}
		}

		/// <summary>
		/// The list and combo box are built again from the settings, so a reload also picks up text
		/// in a new language.
		/// </summary>
		public override void UpdateData()
		{			
			LanguageChanged();			
		}
        #endregion

        #region Event Handler buttons, lists ...
        private void buttonBack_Click(object sender, System.EventArgs e)
		{
			Close();
        }

		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			SettingsManager mgr = App.Instance.Settings;

			// Each key is set to action 0. UpdateData then fills the list again from the settings,
			// so the screen shows the reset values.
			mgr.SetValue("HardwareKeyNone", "0");
			mgr.SetValue("HardwareKey1", "0");
			mgr.SetValue("HardwareKey2", "0");
			mgr.SetValue("HardwareKey3", "0");
			mgr.SetValue("HardwareKey4", "0");
			mgr.SetValue("HardwareKey5", "0");
			mgr.SetValue("HardwareKey6", "0");

			UpdateData();
		}

		private void buttonDone_Click(object sender, System.EventArgs e)
		{
			SettingsManager mgr = App.Instance.Settings;

			// HardwareButtons[0] is skipped here, so list row i is paired with HardwareButtons[i +
			// 1]. This holds only while entry 0 is the None key and every later entry is an
			// application key; a None entry past index 0 would shift the rows against the buttons.
			for (int i = 0; i < App.Instance.HardwareButtons.Count - 1; i++)
			{				
				HardwareButton hwButton = (HardwareButton)App.Instance.HardwareButtons[i + 1];
				// The row's Tag holds the action index taken from the combo box, so what is saved
				// is a combo position (0 to 8), not text.
				string strIndex = lsvButtons.Items[i].Tag.ToString();

				switch (hwButton.HardwareKey)
				{
					case HardwareKeys.None:
                        mgr.SetValue("HardwareKeyNone", "0");
						break;
					case HardwareKeys.ApplicationKey1:
						mgr.SetValue("HardwareKey1", strIndex);
						break;
					case HardwareKeys.ApplicationKey2:
						mgr.SetValue("HardwareKey2", strIndex);
						break;
					case HardwareKeys.ApplicationKey3:
						mgr.SetValue("HardwareKey3", strIndex);
						break;
					case HardwareKeys.ApplicationKey4:
						mgr.SetValue("HardwareKey4", strIndex);
						break;
					case HardwareKeys.ApplicationKey5:
						mgr.SetValue("HardwareKey5", strIndex);
						break;
					case HardwareKeys.ApplicationKey6:
						mgr.SetValue("HardwareKey6", strIndex);
						break;
				}
			}

			Close();
		}

		#endregion


		#region Eventhandlers, Changelanguage

        
		private void LanguageChanged()
		{
			// Liste ausfuellen
			SettingsManager mgr = App.Instance.Settings;

			this.lsvButtons.BeginUpdate();
			this.lsvButtons.Items.Clear();
			
			for (int i = 0; i < App.Instance.HardwareButtons.Count;  i++)
			{				
				HardwareButton hwButton = (HardwareButton)App.Instance.HardwareButtons[i];
				int nIndex = 0;

				if (hwButton.HardwareKey == HardwareKeys.None)
					continue;

				// The number shown is counted from ApplicationKey1, so ApplicationKey1 appears as
				// button 1. This depends on the HardwareKeys values being consecutive.
				nIndex = (int)hwButton.HardwareKey - (int)HardwareKeys.ApplicationKey1 + 1;

				ListViewItem liButton = new ListViewItem();
				int nSelectedIndex = 0;
				string strTitle = string.Empty;

				switch (hwButton.HardwareKey)
				{
					case HardwareKeys.None:
                        nSelectedIndex = mgr.GetInt("HardwareKeyNone");
						break;
					case HardwareKeys.ApplicationKey1:
						nSelectedIndex = mgr.GetInt("HardwareKey1");
						break;
					case HardwareKeys.ApplicationKey2:
						nSelectedIndex = mgr.GetInt("HardwareKey2");
						break;
					case HardwareKeys.ApplicationKey3:
						nSelectedIndex = mgr.GetInt("HardwareKey3");
						break;
					case HardwareKeys.ApplicationKey4:
						nSelectedIndex = mgr.GetInt("HardwareKey4");
						break;
					case HardwareKeys.ApplicationKey5:
						nSelectedIndex = mgr.GetInt("HardwareKey5");
						break;
					case HardwareKeys.ApplicationKey6:
						nSelectedIndex = mgr.GetInt("HardwareKey6");
						break;
				}

                liButton.Tag = nSelectedIndex;
                liButton.Text = Strings.StrButton + " " + nIndex;
				// The action caption is found by key name, "strHWBAction_" followed by the stored
				// index, so each index from 0 to 8 needs a matching string.
				liButton.SubItems.Add(Strings.Get("strHWBAction_" + nSelectedIndex));

				this.lsvButtons.Items.Add(liButton);
			}

			this.lsvButtons.EndUpdate();

			// ComboBox fuellen
			cmbButtonAction.BeginUpdate();
			cmbButtonAction.Items.Clear();

            // Nine actions are listed, indexes 0 to 8. Combo position i matches the strHWBAction_i
            // caption and is the number written to the settings.
            for (int i = 0; i < 9; i++)
				cmbButtonAction.Items.Add(Strings.Get("strHWBAction_"+i));

			cmbButtonAction.EndUpdate();

			// ersten Eintrag markieren !
			lsvButtons.Items[0].Selected = true;
		}

		#endregion

		private void lsvButtons_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try {
				if (lsvButtons.SelectedIndices.Count > 0) {				
					ListViewItem button = lsvButtons.Items[lsvButtons.SelectedIndices[0]];
					// The saved value becomes the combo index directly. A stored value outside 0
					// to 8 makes this throw, and the empty catch leaves the combo box on its
					// previous entry.
					cmbButtonAction.SelectedIndex = (int)button.Tag;
				}
			}
			catch {}						
		}

		/// <summary>
		/// An action is taken only if no other row already holds it. When another row has the same
		/// Tag, the method returns and the selected row keeps its old action, while the combo box
		/// still shows the rejected choice.
		/// </summary>
		private void cmbButtonAction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try {
				if (lsvButtons.SelectedIndices.Count > 0) {	
			
					ListViewItem button = null;
					ListViewItem selectedButton = lsvButtons.Items[lsvButtons.SelectedIndices[0]];
										
					// Alle Buttons, ausser dem ausgewaehlten durchsuchen:

					for (int i = 0; i < lsvButtons.Items.Count; i++) {
						button = lsvButtons.Items[i];
						int nIndex = (int) button.Tag;

						if (selectedButton.Index != i) {
							if ((int) button.Tag == cmbButtonAction.SelectedIndex) {
								return;
							}
						}
					}

					// This reads the selected row a second time, which gives the same item, since
					// nothing in the loop changes the selection.
					selectedButton = lsvButtons.Items[lsvButtons.SelectedIndices[0]];

					selectedButton.Tag = cmbButtonAction.SelectedIndex;
					selectedButton.SubItems[1].Text = cmbButtonAction.Text;
				}
			}
			catch {}			
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        
        #region Designer
        private void InitializeComponent()
        {
            this.buttonBack = new SyteZa.Windows.Forms.ImageButton();
            this.buttonReset = new SyteZa.Windows.Forms.ImageButton();
            this.labelSelectButton = new SyteZa.Windows.Forms.SeparateLabel();
            this.lsvButtons = new System.Windows.Forms.ListView();
            this.clmButton = new System.Windows.Forms.ColumnHeader();
            this.clmAction = new System.Windows.Forms.ColumnHeader();
            this.cmbButtonAction = new System.Windows.Forms.ComboBox();
            this.imageList = new System.Windows.Forms.ImageList();
            this.buttonDone = new SyteZa.Windows.Forms.ImageButton();
            this.labelAssignAction = new SyteZa.Windows.Forms.SeparateLabel();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            this.buttonBack.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.buttonBack.ImageIndex = 0;
            this.buttonBack.Location = new System.Drawing.Point(7, 269);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.ShowBorder = false;
            this.buttonBack.Size = new System.Drawing.Size(50, 22);
            this.buttonBack.Standard = false;
            this.buttonBack.TabIndex = 18;
            this.buttonBack.TabStop = false;
            this.buttonBack.Transparent = false;
            this.buttonBack.TransparentImageColor = System.Drawing.Color.Magenta;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonReset.Location = new System.Drawing.Point(11, 238);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(70, 25);
            this.buttonReset.TabIndex = 3;
            this.buttonReset.Tag = "buttonReset";
            this.buttonReset.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // labelSelectButton
            // 
            this.labelSelectButton.Location = new System.Drawing.Point(11, 3);
            this.labelSelectButton.Name = "labelSelectButton";
            this.labelSelectButton.Size = new System.Drawing.Size(226, 16);
            this.labelSelectButton.TabIndex = 69;
            this.labelSelectButton.TabStop = false;
            this.labelSelectButton.Tag = "labelSelectButton";
            // 
            // lsvButtons
            // 
            this.lsvButtons.Columns.Add(this.clmButton);
            this.lsvButtons.Columns.Add(this.clmAction);
            this.lsvButtons.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.lsvButtons.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Items.Add(new ListViewItem("Button"));
            this.lsvButtons.Location = new System.Drawing.Point(11, 26);
            this.lsvButtons.Name = "lsvButtons";
            this.lsvButtons.Size = new System.Drawing.Size(226, 156);
            this.lsvButtons.TabIndex = 0;
            this.lsvButtons.View = System.Windows.Forms.View.Details;
            this.lsvButtons.SelectedIndexChanged += new System.EventHandler(this.lsvButtons_SelectedIndexChanged);
            // 
            // clmButton
            // 
            this.clmButton.Text = "Кнопка";
            this.clmButton.Width = 71;
            // 
            // clmAction
            // 
            this.clmAction.Text = "Действие";
            this.clmAction.Width = 149;
            // 
            // cmbButtonAction
            // 
            this.cmbButtonAction.Location = new System.Drawing.Point(11, 210);
            this.cmbButtonAction.Name = "cmbButtonAction";
            this.cmbButtonAction.Size = new System.Drawing.Size(226, 22);
            this.cmbButtonAction.TabIndex = 1;
            this.cmbButtonAction.SelectedIndexChanged += new System.EventHandler(this.cmbButtonAction_SelectedIndexChanged);
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // buttonDone
            // 
            this.buttonDone.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.buttonDone.Location = new System.Drawing.Point(167, 238);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(70, 25);
            this.buttonDone.TabIndex = 2;
            this.buttonDone.Tag = "buttonDone";
            this.buttonDone.TransparentImageColor = System.Drawing.Color.Fuchsia;
            this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
            // 
            // labelAssignAction
            // 
            this.labelAssignAction.Location = new System.Drawing.Point(11, 188);
            this.labelAssignAction.Name = "labelAssignAction";
            this.labelAssignAction.Size = new System.Drawing.Size(226, 16);
            this.labelAssignAction.TabIndex = 73;
            this.labelAssignAction.TabStop = false;
            this.labelAssignAction.Tag = "labelAssignAction";
            // 
            // frmHardwareButtonsPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.labelAssignAction);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.cmbButtonAction);
            this.Controls.Add(this.lsvButtons);
            this.Controls.Add(this.labelSelectButton);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.buttonBack);
            this.Name = "frmHardwareButtonsPreferences";
            this.Text = "frmHardwareButtonsPreferences";
            this.ResumeLayout(false);
        }
        #endregion

	}
}
