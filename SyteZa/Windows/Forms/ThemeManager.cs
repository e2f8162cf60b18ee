namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// Holds the four colour themes and the current one. A theme is named either by its Name
    /// ("DarkBlue", what the preferences combo stores) or by its class name ("DarkBlueTheme", the
    /// ColorTheme setting's default); a name that matches none selects the first theme.
    /// </summary>
    public class ThemeManager
    {
        private ColorTheme[] m_themes;
        private ColorTheme m_current;

        public ThemeManager(string themeName)
        {
            m_themes = new ColorTheme[] { new DefaultTheme(), new DarkBlueTheme(), new LightBlueTheme(), new YellowGreyTheme() };
            CurrentThemeName = themeName;
        }

        public int Count
        {
            get { return m_themes.Length; }
        }

        public ColorTheme this[int index]
        {
            get { return m_themes[index]; }
        }

        public string CurrentThemeName
        {
            get { return m_current.Name; }
            set
            {
                m_current = m_themes[0];
                foreach (ColorTheme theme in m_themes)
                    if (theme.Name == value || theme.GetType().Name == value)
                        m_current = theme;
            }
        }

        public ColorTheme CurrentTheme()
        {
            return m_current;
        }
    }
}
