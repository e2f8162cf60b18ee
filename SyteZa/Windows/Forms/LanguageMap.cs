using System;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// The key labels of a KeyBoard for one language ("en", "de" or "ru", as in the KBLanguage
    /// setting) and layout. Setting Language or Layout reloads the three sets; an unknown language
    /// gives the English keys.
    /// </summary>
    public class LanguageMap
    {
        private const string Numbers = "1234567890.,-+*/=()@#%&?!:;\"'_";

        private string m_language;
        private KeyboardLayout m_layout;
        private string[] m_lower;
        private string[] m_upper;
        private string[] m_numeric;

        public LanguageMap() : this("en", KeyboardLayout.Alphabet)
        {
        }

        public LanguageMap(string language, KeyboardLayout layout)
        {
            m_language = language;
            m_layout = layout;
            Load();
        }

        public string Language
        {
            get { return m_language; }
            set { m_language = value; Load(); }
        }

        public KeyboardLayout Layout
        {
            get { return m_layout; }
            set { m_layout = value; Load(); }
        }

        public string[] Lower
        {
            get { return m_lower; }
        }

        public string[] Upper
        {
            get { return m_upper; }
        }

        public string[] Numeric
        {
            get { return m_numeric; }
        }

        /// <summary>
        /// Number of symbol keys: the longest of the three sets.
        /// </summary>
        public int Length
        {
            get { return Math.Max(m_lower.Length, Math.Max(m_upper.Length, m_numeric.Length)); }
        }

        private void Load()
        {
            bool iso = m_layout == KeyboardLayout.ISO;
            string letters;
            switch (m_language)
            {
                case "de":
                    letters = iso ? "qwertzuiopüasdfghjklöäyxcvbnmß" : "abcdefghijklmnopqrstuvwxyzäöüß";
                    break;
                case "ru":
                    letters = iso ? "йцукенгшщзхъфывапролджэячсмитьбюё" : "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";
                    break;
                default:
                    letters = iso ? "qwertyuiopasdfghjklzxcvbnm.,-?" : "abcdefghijklmnopqrstuvwxyz.,-?";
                    break;
            }

            m_lower = Split(letters);
            m_upper = Split(letters.ToUpperInvariant());
            m_numeric = Split(Numbers);
        }

        private static string[] Split(string keys)
        {
            string[] result = new string[keys.Length];
            for (int i = 0; i < keys.Length; i++)
                result[i] = keys[i].ToString();
            return result;
        }
    }
}
