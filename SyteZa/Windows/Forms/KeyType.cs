namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// The symbol set a KeyBoard shows; each names one array of its LanguageMap.
    /// </summary>
    public enum KeyType
    {
        Lower,
        Upper,
        Numeric
    }
}
