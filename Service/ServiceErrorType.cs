namespace MiteVo.DRABETRO.DriverClient.Service
{
    /// <summary>
    /// Kind of a recorded service failure.
    /// </summary>
    public enum ServiceErrorType
    {
        ServerIsUnavailable = 0
    }
}
