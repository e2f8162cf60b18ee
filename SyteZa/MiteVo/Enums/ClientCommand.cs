namespace SyteZa.MiteVo.Enums
{
    /// <summary>
    /// Values are implicit, so Connected is 0 and Disconnected is 1; inserting members shifts later
    /// numbers.
    /// </summary>
    public enum ClientCommand
    {
        Connected,
        Disconnected
    }
}
