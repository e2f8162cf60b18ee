namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// Order of the letter keys: alphabetical, or as on the language's typewriter keyboard (ISO).
    /// The values are the indexes of the "KBLayout" setting's combo (Alphabet, ISO).
    /// </summary>
    public enum KeyboardLayout
    {
        Alphabet,
        ISO
    }
}
