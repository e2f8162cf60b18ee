namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// Where an ImageButton puts its image: Left puts it at the left edge with the text beside it,
    /// Center puts it in the middle with the text below it.
    /// </summary>
    public enum ImageAlignment
    {
        Left,
        Center
    }
}
