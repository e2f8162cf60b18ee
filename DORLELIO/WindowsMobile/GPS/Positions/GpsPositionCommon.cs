/*
 * Holds one fix as the parser fills it. The setters are internal, so only this assembly writes the
 * values. Every value has a Valid flag beside it, and the String properties format the values for
 * display.
 */
using System;
using System.Globalization;

namespace DORLELIO.WindowsMobile.GPS.Positions
{
    /// <summary>
    /// One GPS fix as the receiver reported it. A new instance has every field invalid, which the
    /// host reads as "no data". Speed is in km/h, SeaLevel in metres, Time in UTC.
    /// </summary>
    public class GpsPositionCommon
    {
        public double Latitude { get; internal set; }
        public bool LatitudeValid { get; internal set; }
        public double Longitude { get; internal set; }
        public bool LongitudeValid { get; internal set; }
        public float Speed { get; internal set; }
        public bool SpeedValid { get; internal set; }
        public double SeaLevel { get; internal set; }
        public bool SeaLevelValid { get; internal set; }
        public DateTime Time { get; internal set; }
        public bool TimeValid { get; internal set; }
        public bool DateValid { get; internal set; }
        public int SatellitesInSolution { get; internal set; }
        public bool SatellitesInSolutionValid { get; internal set; }
        public int SatellitesInView { get; internal set; }
        public bool SatellitesInViewValid { get; internal set; }

        /// <summary>
        /// Example: 52.5 gives "52.500000" on every culture; invariant culture keeps the dot as the
        /// decimal separator.
        /// </summary>
        public string LatitudeString { get { return Latitude.ToString("0.000000", CultureInfo.InvariantCulture); } }
        public string LongitudeString { get { return Longitude.ToString("0.000000", CultureInfo.InvariantCulture); } }
        /// <summary>
        /// Unlike the coordinates, this uses the current culture, so 12.34 may show as "12,3".
        /// </summary>
        public string SpeedString { get { return Speed.ToString("0.0"); } }
        public string SeaLevelString { get { return SeaLevel.ToString("0.0"); } }
        /// <summary>
        /// Time is kept in UTC and is converted to local time only for display.
        /// </summary>
        public string DateString { get { return Time.ToLocalTime().ToShortDateString(); } }
        public string TimeString { get { return Time.ToLocalTime().ToLongTimeString(); } }
        public string SatellitesInViewString { get { return SatellitesInView.ToString(); } }

        internal GpsPositionCommon Copy()
        {
            // Every field is a value type, so the copy is fully independent of the original.
            return (GpsPositionCommon)MemberwiseClone();
        }
    }
}
