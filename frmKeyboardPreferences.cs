using System;
using System.Drawing;
using System.Windows.Forms;
using SyteZa.Windows.Forms;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient
{
    public partial class frmKeyboardPreferences : SettingsForm
    {
        public frmKeyboardPreferences()
        {
            InitializeComponent();
            Size = Screen.PrimaryScreen.Bounds.Size;
            cmbKeyboardType.Enabled = false;
            buttonBack.Image = Images.ArrowBack;
            buttonBack.ImageScale = AppInstance.ScreenScale;
            // The back button appears only when WmVersion is 1 or lower.
            buttonBack.Visible = !((int)AppInstance.WmVersion > 1);
            Strings.Translate(this, "AppName");
        }

        public override void OnColorThemeChanged(object sender)
        {
            buttonBack.BackColor = App.Instance.ColorTheme.GetControlColor("StatusBarBackColor");
        }

        public override void RealignControls()
        {
            if (Visible)
            {
                int borderWidth = App.Instance.BorderWidth;
                int statusBarHeight = App.Instance.StatusBarHeight;
                int offset = App.Instance.BorderOffset;
                float scale = AppInstance.ScreenScale;
                // Raises each combo 3 px (scaled) so its text lines up with the label beside it;
                // at scale 2 the shift is 6 px.
                int comboShift = (int)(3f * scale);

                // Portrait puts labels and combos side by side on rows; landscape stacks each
                // combo under its label.
                if (Height > Width)
                {
                    labelKBLanguage.Bounds = new Rectangle(offset, offset, labelKBLanguage.Width, labelKBLanguage.Height);
                    cmbKBLanguage.Bounds = new Rectangle(Width - offset - cmbKBLanguage.Width, offset - comboShift, cmbKBLanguage.Width, cmbKBLanguage.Height);
                    labelKBLayout.Bounds = new Rectangle(offset, labelKBLanguage.Bottom + 2 * offset, labelKBLayout.Width, labelKBLayout.Height);
                    cmbKBLayout.Bounds = new Rectangle(Width - offset - cmbKBLayout.Width, labelKBLanguage.Bottom + 2 * offset - comboShift, cmbKBLayout.Width, cmbKBLayout.Height);
                    lblKeyboardType.Bounds = new Rectangle(offset, labelKBLayout.Bottom + 2 * offset, lblKeyboardType.Width, lblKeyboardType.Height);
                    cmbKeyboardType.Bounds = new Rectangle(Width - offset - cmbKeyboardType.Width, cmbKBLayout.Bottom + offset, cmbKeyboardType.Width, cmbKeyboardType.Height);
                }
                else
                {
                    labelKBLanguage.Location = new Point(offset, offset);
                    cmbKBLanguage.Location = new Point(offset, labelKBLanguage.Bottom + offset);
                    labelKBLayout.Location = new Point(offset, cmbKBLanguage.Bottom + offset);
                    cmbKBLayout.Location = new Point(offset, labelKBLayout.Bottom + offset);
                    lblKeyboardType.Location = new Point(offset, cmbKBLayout.Bottom + offset);
                    cmbKeyboardType.Location = new Point(offset, lblKeyboardType.Bottom + offset);
                }

                // Places the back button inside the status bar strip at the bottom edge, below its
                // border.
                buttonBack.Bounds = new Rectangle(4, Height - statusBarHeight + borderWidth, buttonBack.Width, statusBarHeight - borderWidth);
            }
        }

        public override void UpdateData()
        {
            // Refreshes item texts and selects the stored language before reading settings.
            LanguageChanged();
            var settings = App.Instance.Settings;
            // An index outside 0-1 makes the combo throw.
            cmbKBLayout.SelectedIndex = settings.GetInt("KBLayout");
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void LanguageChanged()
        {
            // Replaces the three designer items in place, so the combo must keep exactly three
            // entries in the order en, de, ru.
            cmbKBLanguage.Items[0] = Strings.StrLangEn;
            cmbKBLanguage.Items[1] = Strings.StrLangDe;
            cmbKBLanguage.Items[2] = Strings.StrLangRu;

            string language = App.Instance.Settings.GetString("KBLanguage");
            switch (language)
            {
                case "en":
                    cmbKBLanguage.SelectedIndex = 0;
                    return;
                case "de":
                    cmbKBLanguage.SelectedIndex = 1;
                    return;
                case "ru":
                    cmbKBLanguage.SelectedIndex = 2;
                    return;
            }
            // An unknown or missing language code falls back to English.
            cmbKBLanguage.SelectedIndex = 0;
        }

        private void SettingsChanged(object sender, EventArgs e)
        {
            // Ignores the SelectedIndexChanged events fired while the form is hidden, for example
            // when UpdateData fills the combos.
            if (!Visible)
                return;

            var settings = App.Instance.Settings;
            string language;
            // Indexes map to codes in the same order LanguageChanged uses; anything else is stored
            // as "en".
            switch (cmbKBLanguage.SelectedIndex)
            {
                case 0:
                    language = "en";
                    break;
                case 1:
                    language = "de";
                    break;
                case 2:
                    language = "ru";
                    break;
                default:
                    language = "en";
                    break;
            }

            if (sender == cmbKBLanguage)
                settings.SetValue("KBLanguage", language);
            else if (sender == cmbKBLayout)
                settings.SetValue("KBLayout", cmbKBLayout.SelectedIndex);
        }

        private void InitKeyboardTypes()
        {
            cmbKeyboardType.Items.Add(Strings.StrKeyboardStandard);
            cmbKeyboardType.Items.Add(Strings.StrKeyboardCustom);
            // A stored value outside 0-1 makes the combo throw; this runs at Load, so the
            // selection also fires the handler below.
            cmbKeyboardType.SelectedIndex = App.Instance.Settings.GetInt("KeyboardType");
        }

        private void frmKeyboardPreferences_Load(object sender, EventArgs e)
        {
            InitKeyboardTypes();
        }

        private void cmbKeyboardType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is cast straight to KeyboardType, so its items must follow that
            // enum's order.
            App.Instance.Keyboard = (KeyboardType)cmbKeyboardType.SelectedIndex;
            // The standard keyboard (index 0) has no language or layout choice, so both combos are
            // disabled.
            if (cmbKeyboardType.SelectedIndex == 0)
            {
                cmbKBLanguage.Enabled = false;
                cmbKBLayout.Enabled = false;
            }
            else
            {
                cmbKBLanguage.Enabled = true;
                cmbKBLayout.Enabled = true;
            }
        }
    }
}
