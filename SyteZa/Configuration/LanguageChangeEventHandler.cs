namespace SyteZa.Configuration
{
    /// <summary>
    /// Raised by MultiLanguageManager.Update after the language was changed.
    /// </summary>
    public delegate void LanguageChangeEventHandler();
}
