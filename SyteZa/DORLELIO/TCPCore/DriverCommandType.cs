namespace SyteZa.DORLELIO.TCPCore
{
    /// <summary>
    /// Explicit numbers keep each kind's value fixed even if members are reordered.
    /// </summary>
    public enum DriverCommandType
    {
        OldCommand = 0,
        Ping = 1,
        RemoteCommand = 2,
        JavaCommand = 3
    }
}
