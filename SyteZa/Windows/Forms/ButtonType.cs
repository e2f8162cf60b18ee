namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// How a KeyBoard draws its keys: flat with a border, with a 3D frame, or from its key images.
    /// </summary>
    public enum ButtonType
    {
        Standard,
        Frame3D,
        Image
    }
}
