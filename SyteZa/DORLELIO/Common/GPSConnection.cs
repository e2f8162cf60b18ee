namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// Whether the device has a GPS fix; written as a byte with a location.
    /// </summary>
    public enum GPSConnection : int
    {
        Found = 0,
        NotFound = 1
    }
}
