namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Version of the Windows Mobile platform the client runs on, oldest first. The forms show
    /// their own Back button up to WM5 (the value 1), since later devices have a hardware key.
    /// </summary>
    public enum WmVersion
    {
        /// <summary>Not Windows Mobile (a desktop).</summary>
        Non = -1,
        WM_2002 = 0,
        WM5 = 1,
        WM6 = 2,
        WM65 = 3
    }
}
