namespace SyteZa.WindowsMobile.GPS
{
    /// <summary>
    /// A satellite in view, as $GPGSV reports it.
    /// </summary>
    public class Satellite
    {
        public int Id { get; set; }
        public int Elevation { get; set; }
        public int Azimuth { get; set; }
        public int SignalStrength { get; set; }
    }
}
