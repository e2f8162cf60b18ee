namespace DORLELIO.WindowsMobile.GPS.Positions
{
    /// <summary>
    /// What a GPS source tells about itself when it opens.
    /// </summary>
    public class GpsDeviceState
    {
        public GpsDeviceState(string friendlyName)
        {
            FriendlyName = friendlyName;
        }

        public string FriendlyName { get; private set; }
    }
}
