using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;

namespace SyteZa.Configuration
{
    /// <summary>
    /// Looks up caption texts for the current culture from embedded resources and writes them onto
    /// a control and the Control, MenuItem, ColumnHeader and Caption-bearing fields of its class.
    /// </summary>
    public class MultiLanguageManager
    {
        #region Variables
        /// <summary>
        /// Compared by reference against Control.Tag, so only this exact instance marks a control
        /// to be skipped; a tag with equal text is still translated.
        /// </summary>
        public static readonly object DoNotTranslate = new object();

        private CultureInfo m_currentCulture;
        private readonly ResourceManager m_resourcesMgr;
        private readonly string m_strRes;
        private bool m_useControlTags;
        #endregion

        #region Event: LanguageChanged
        public event LanguageChangeEventHandler LanguageChanged;
        #endregion

        #region Properties
        public string CultureName
        {
            get
            {
                return m_currentCulture.Name;
            }
            set
            {
                // A new culture is built only when the name differs; the set does not retranslate
                // or raise LanguageChanged, so Update must be called afterwards.
                if (m_currentCulture.Name != value)
                {
                    m_currentCulture = new CultureInfo(value);
                }
            }
        }

        public bool UseControlTags
        {
            get
            {
                return m_useControlTags;
            }
            set
            {
                m_useControlTags = value;
            }
        }
        #endregion

        #region Methods
        public static string ParseString(string str)
        {
            if (str != null)
            {
                // Turns the two literal characters backslash-r-backslash-n stored in resources
                // into a real line break, e.g. "Line1\r\nLine2" shows on two lines.
                str = str.Replace(@"\r\n", "\r\n");
            }

            // A missing resource yields an empty string, which callers treat as "keep the current
            // text".
            return str ?? string.Empty;
        }

        public string GetString(string strName)
        {
            try
            {
                // Any lookup failure, including a manager never created because the constructor
                // failed, is reported as an empty string.
                return ParseString(m_resourcesMgr.GetString(strName, m_currentCulture));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion 

        #region Constructors
        public MultiLanguageManager(string strRes, string strCulture, Assembly assembly)
        {
            m_strRes = strRes;

            try
            {
                // useUserOverride false ignores the user's regional settings for this culture.
                m_currentCulture = new CultureInfo(strCulture, false);
                m_resourcesMgr = new ResourceManager(m_strRes, assembly);
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and the fields stay null, so later lookups
                // return empty strings and captions are left as they are.
                ApplicationLog.LogException(ex);
            }
        }
        #endregion

        #region Public methods
        public void TranslateControl(Control ctrl, string strControlName)
        {
            string strCaptionResource = string.Empty;

            // An empty name falls back to the control's own Name as the resource key.
            if (strControlName != string.Empty)
            {
                strCaptionResource = GetString(strControlName);
            } 
            else 
            {
                strCaptionResource = GetString(ctrl.Name);
            }

            if (strCaptionResource != string.Empty)
            {
                ctrl.Text = strCaptionResource;
            }

            ControlsChildsInit(ctrl.GetType(), ctrl);

            try
            {
                // Only visible controls are repainted; hidden ones show the new text when next
                // drawn.
                if (ctrl.Visible)
                {
                    ctrl.Invalidate();
                }
            }
            catch (Exception)
            {
                ;
            }
        }

        public void Update()
        {
            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }
        #endregion 

        #region Private methods
        private void ControlsChildsInit(Type typeLanguage, object obj)
        {
            // DeclaredOnly reads only the fields of this exact type, so controls held in fields of
            // a base form class are not visited.
            FieldInfo[] fields = typeLanguage.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            string str = string.Empty;

            foreach (FieldInfo field in fields)
            {
                object fieldValue = field.GetValue(obj);
                string fieldName = field.Name;
                bool valueIsEmpty = true;
                string originalValue = string.Empty;

                if (fieldValue is Control)
                {
                    Control control = (Control)fieldValue;
                    if (control.Tag == DoNotTranslate)
                    {
                        continue;
                    }
                    // With tags enabled, the tag's ToString() becomes the resource key in place of
                    // the field name; the key is also used for any Caption property below.
                    if (m_useControlTags && (control.Tag != null))
                    {
                        fieldName = control.Tag.ToString();
                    }

                    var strCaptionResource = GetString(fieldName);

                    if (strCaptionResource != string.Empty)
                    {
                        control.Text = strCaptionResource;
                    }
                    else
                    {
                        originalValue = control.Text;
                        valueIsEmpty = false;
                    }

                    if (control.Controls.Count > 0)
                    {
                        // Only user controls and panels are searched further; children of other
                        // containers such as group boxes or tab pages keep their text.
                        if (((fieldValue is UserControl)) || ((fieldValue is Panel)))
                        {
                            ControlsChildsInit(control.GetType(), control);
                        }
                    }
                }

                if (fieldValue is MenuItem)
                {
                    var strCaptionResource = GetString(fieldName);

                    if (strCaptionResource != string.Empty)
                    {
                        ((MenuItem)fieldValue).Text = strCaptionResource;
                    }
                    else
                    {
                        originalValue = ((MenuItem)fieldValue).Text;
                        valueIsEmpty = false;
                    }
                }

                if (fieldValue is ColumnHeader)
                {
                    var strCaptionResource = GetString(fieldName);

                    if (strCaptionResource != string.Empty)
                    {
                        ((ColumnHeader)fieldValue).Text = strCaptionResource;
                    }
                    else
                    {
                        originalValue = ((ColumnHeader)fieldValue).Text;
                        valueIsEmpty = false;
                    }
                }

                // Any field value with a writable Caption property is set too, including controls
                // already handled above, so they can be written twice with the same key.
                if (fieldValue != null)
                {
                    PropertyInfo caption = fieldValue.GetType().GetProperty("Caption");
                    if (caption != null && caption.CanWrite)
                    {
                        var strCaptionResource = GetString(fieldName);
                        try
                        {
                            if (strCaptionResource != string.Empty)
                            {
                                caption.SetValue(fieldValue, strCaptionResource, null);
                            }
                            else
                            {
                                valueIsEmpty = false;
                            }
                        }
                        catch
                        {
                            ;
                        }
                    }
                }

                // Collects "field - text" pairs for controls without a translation; the result is
                // built only within this loop.
                if ((!valueIsEmpty) && (originalValue != string.Empty))
                {
                    str = str + fieldName + " - " + originalValue + ";  ";
                }
            }
        }
        #endregion 
    }
}
