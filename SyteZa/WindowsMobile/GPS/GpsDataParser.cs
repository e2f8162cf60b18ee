using System;
using System.Globalization;
using DORLELIO.WindowsMobile.GPS.Positions;
using SyteZa.DORLELIO.Common;

namespace SyteZa.WindowsMobile.GPS
{
    /// <summary>
    /// Turns the receiver's NMEA stream into positions. Data may come in pieces and with the line
    /// breaks taken out: a sentence runs from '$' to the two hex digits after '*', and a piece that
    /// ends inside a sentence waits for the next one. A sentence whose checksum does not match is
    /// dropped. Every $GPRMC and $GPGGA raises LocationChanged with a copy of the fix so far.
    /// </summary>
    public class GpsDataParser
    {
        /// <summary>
        /// Knots (RMC) to km/h.
        /// </summary>
        private const double KnotsToKmph = 1.852;

        public event Action<GpsPositionCommon> LocationChanged;

        private readonly NmeaParser m_nmea = new NmeaParser();
        private readonly GpsPositionCommon m_position = new GpsPositionCommon();
        private string m_buffer = string.Empty;
        private GPRMC m_rmc;
        private GPGSV m_gsv;

        public void Parse(string data)
        {
            m_buffer += data;
            int start;
            while ((start = m_buffer.IndexOf('$')) >= 0)
            {
                int star = m_buffer.IndexOf('*', start);
                int next = m_buffer.IndexOf('$', start + 1);
                if (next >= 0 && (star < 0 || star > next))
                {
                    // A sentence without a checksum.
                    m_buffer = m_buffer.Substring(next);
                    continue;
                }
                if (star < 0 || star + 3 > m_buffer.Length)
                {
                    m_buffer = m_buffer.Substring(start);
                    return;
                }
                string sentence = m_buffer.Substring(start, star + 3 - start);
                m_buffer = m_buffer.Substring(star + 3);
                if (IsChecksumValid(sentence))
                    ParseSentence(sentence);
            }
            m_buffer = string.Empty;
        }

        private static bool IsChecksumValid(string sentence)
        {
            int sum = 0;
            for (int i = 1; i < sentence.Length - 3; i++)
                sum ^= sentence[i];
            int expected;
            return int.TryParse(sentence.Substring(sentence.Length - 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out expected)
                && expected == sum;
        }

        private void ParseSentence(string sentence)
        {
            switch (sentence.Length > 6 ? sentence.Substring(3, 3) : string.Empty)
            {
                case "RMC":
                    m_nmea.ParseRMC(sentence, ref m_rmc);
                    bool valid = m_rmc.Status == GPSStatus.GPS_READY;
                    m_position.Latitude = m_rmc.Latitude;
                    m_position.Longitude = m_rmc.Longitude;
                    m_position.Speed = (float)(m_rmc.Speed * KnotsToKmph);
                    m_position.LatitudeValid = m_position.LongitudeValid = m_position.SpeedValid = valid;
                    DateTime date;
                    TimeSpan time;
                    if (DateTime.TryParseExact(m_rmc.DateOfFix, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                        && TimeSpan.TryParse(m_rmc.TimeOfFix, CultureInfo.InvariantCulture, out time))
                    {
                        m_position.Time = DateTime.SpecifyKind(date + time, DateTimeKind.Utc);
                        m_position.DateValid = m_position.TimeValid = true;
                    }
                    RaiseLocationChanged();
                    break;
                case "GGA":
                    GPGGA gga = m_nmea.ParseGGA(sentence);
                    if (!gga.IsValid)
                        break;
                    bool fix = gga.FixQuality != GPSFixQuality.Unknown;
                    m_position.Latitude = gga.Latitude;
                    m_position.Longitude = gga.Longitude;
                    m_position.SeaLevel = gga.Altitude;
                    m_position.LatitudeValid = m_position.LongitudeValid = m_position.SeaLevelValid = fix;
                    m_position.SatellitesInSolution = gga.NoOfSats;
                    m_position.SatellitesInSolutionValid = true;
                    RaiseLocationChanged();
                    break;
                case "GSV":
                    m_nmea.ParseGSV(sentence, ref m_gsv);
                    if (m_gsv.LastMessage)
                    {
                        m_position.SatellitesInView = m_gsv.SatsInView;
                        m_position.SatellitesInViewValid = true;
                    }
                    break;
            }
        }

        private void RaiseLocationChanged()
        {
            if (LocationChanged != null)
                LocationChanged(m_position.Copy());
        }
    }
}
