namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// It contains a new languages Ids and a some useful functions.
    /// </summary>
    public static class MultiLanguageConst
    {
        #region New language constants

        public const string English = "en";
        public const string German = "de";
        public const string Russian = "ru";

        #endregion

        /// <summary>
        /// It returns a full language ID.
        /// </summary>        
        public static string GetFullLanguageId(string languageId)
        {
            // Only the three exact lowercase codes are expanded, e.g. "de" gives "de-de". Any
            // other value, including "EN" or null, is returned unchanged.
            switch (languageId)
            {
                case Russian: 
                    return "ru-ru";
                    
                case English:
                    return "en-us";
                    
                case German: 
                    return "de-de";
            }

            return languageId;
        }
    }
}
