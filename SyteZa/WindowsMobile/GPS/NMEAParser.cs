/*
 * Turns NMEA text sentences from a GPS receiver into GPGGA, GPGLL, GPGSA, GPGSV, GPRMC and PGRME
 * records. Each parse method splits the sentence on commas, reads numbers through the fixed number
 * format in m_nfi, and converts coordinates with FractionalToDecimalDegrees. ParseGGA builds and
 * returns a new record, while the other methods fill a record the caller passes by ref, so any
 * field that is not reached keeps its earlier value. Exceptions inside a parse are caught and
 * passed to the Error event through OnError instead of being thrown. GLL, GSA, GSV and RMC remove
 * the trailing checksum before splitting, but GGA and RME do not.
 */
using System;
using System.Globalization;
using SyteZa.DORLELIO.Common;

namespace SyteZa.WindowsMobile.GPS
{
    /// <summary>
    /// Разбор NMEA - пакетов для GPS 
    /// </summary>
    public class NmeaParser
    {
        /// <summary>
        /// Number format with '.' as the decimal separator, so that values such as "1.5" parse the
        /// same way whatever the device culture is.
        /// </summary>
        private NumberFormatInfo m_nfi = null;
        /// <summary>
        /// Ошибка NMEA-парсера
        /// </summary>
        public event ErrorEventHandler Error;

        /// <summary>
        /// Конструктор
        /// </summary>
        public NmeaParser()
        {
            // Passing false ignores the user's overrides of the en-US settings, so the separators
            // stay fixed.
            m_nfi = new CultureInfo("en-US", false).NumberFormat;
        }

        /// <summary>
        /// Разбор пакета GGA
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public GPGGA ParseGGA(string sentence)
        {
            // The record starts out invalid, and IsValid becomes true only after every field has
            // parsed, so a caller can tell when a returned record is only partly filled.
            var GGA = new GPGGA();
            GGA.IsValid = false;
            string[] terms;
            try
            {
                GGA.Sentence = sentence;
                terms = sentence.Split(',');

                // terms[1] is hhmmss with an optional fraction, so "123519" becomes "12:35:19
                // GMT". A field shorter than four characters throws, and the error is reported
                // through Error.
                GGA.TimeOfFix = terms[1].Substring(0, 2) + ":" + terms[1].Substring(2, 2) + ":" + terms[1].Substring(4) + " GMT";
                GGA.Latitude = FractionalToDecimalDegrees(terms[2], terms[3]);
                GGA.Longitude = FractionalToDecimalDegrees(terms[4], terms[5]);
                if (terms[6] == "1") GGA.FixQuality = GPSFixQuality.GPS;
                else if (terms[6] == "2") GGA.FixQuality = GPSFixQuality.DGPS;
                else GGA.FixQuality = GPSFixQuality.Unknown;
                // An empty satellite count throws FormatException, which makes the whole sentence
                // count as invalid.
                GGA.NoOfSats = Convert.ToInt16(terms[7]);
                GGA.Dilution = Convert.ToDouble(terms[8], m_nfi);
                GGA.Altitude = Convert.ToDouble(terms[9], m_nfi);
                // Only the first character of the unit field is kept. An empty field throws
                // IndexOutOfRangeException.
                GGA.Meters = terms[10][0];
                GGA.HeightOfGeoid = Convert.ToDouble(terms[11], m_nfi);
                // An empty DGPS age becomes 0. terms[12] is not read.
                GGA.DGPSUpdate = string.IsNullOrEmpty(terms[13]) ? 0 : Convert.ToInt16(terms[13], m_nfi);
                // The checksum was not removed, so this last field still carries the "*hh" text.
                GGA.DGPSStationID = terms[14];

                GGA.IsValid = true;
                return GGA;
            }
            catch (Exception exc)
            {
                // After the error is reported, control falls through to return the record with
                // IsValid still false.
                OnError(exc, "GPGGA sentence parsing error!");
            }

            return GGA;
        }

        /// <summary>
        /// Разбор пакета GLL
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public void ParseGLL(string sentence, ref GPGLL GLL)
        {
            try
            {
                GLL.Sentence = sentence;
                // With the checksum removed, the status in the last field can be compared with "A"
                // directly.
                string[] terms = RemoveCheckSumLabel(sentence).Split(',');

                GLL.Latitude = FractionalToDecimalDegrees(terms[1], terms[2]);
                GLL.Longitude = FractionalToDecimalDegrees(terms[3], terms[4]);
                GLL.TimeOfSolution = terms[5].Substring(0, 2) + ":" + terms[5].Substring(2, 2) + ":" + terms[5].Substring(4) + " GMT";
                // Only an exact "A" counts as valid, and any other status gives false.
                GLL.DataValid = (terms[6] == "A");
            }
            catch (Exception exc)
            {
                OnError(exc, "GPGLL sentence parsing error!");
            }
        }

        /// <summary>
        /// Разбор пакета GSA
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public void ParseGSA(string sentence, ref GPGSA GSA)
        {
            try
            {
                GSA.Sentence = sentence;
                string[] terms = RemoveCheckSumLabel(sentence).Split(',');

                // An empty mode field throws on [0], and the error is reported through Error.
                switch (terms[1][0])
                {
                    case 'A': GSA.Mode = GPSFixSelection.Auto; break;
                    case 'M': GSA.Mode = GPSFixSelection.Manual; break;
                    default: GSA.Mode = GPSFixSelection.Unknown; break;
                }

                switch (terms[2])
                {
                    case "2": GSA.FixMode = GPSFixType.Fix_2D; break;
                    case "3": GSA.FixMode = GPSFixType.Fix_3D; break;
                    default: GSA.FixMode = GPSFixType.Unknown; break;
                }

                // Reads terms[3] through terms[13] into 11 slots, and an empty slot becomes 0. A
                // fresh array replaces the previous one on every call.
                GSA.PRNInSolution = new int[11];
                for (int n = 0; n < GSA.PRNInSolution.Length; n++)
                {
                    GSA.PRNInSolution[n] = string.IsNullOrEmpty(terms[n + 3]) ? 0 : Convert.ToInt16(terms[n + 3]);
                }
                // Empty dilution fields become 0. Index 17 is the last field, so it relies on the
                // checksum having been removed.
                GSA.PDOP = string.IsNullOrEmpty(terms[15]) ? 0 : Convert.ToDouble(terms[15], m_nfi);
                GSA.HDOP = string.IsNullOrEmpty(terms[16]) ? 0 : Convert.ToDouble(terms[16], m_nfi);
                GSA.VDOP = string.IsNullOrEmpty(terms[17]) ? 0 : Convert.ToDouble(terms[17], m_nfi);
            }
            catch (Exception exc)
            {
                OnError(exc, "GPGSA sentence parsing error!");
            }
        }

        /// <summary>
        /// Разбор пакета GSV
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public void ParseGSV(string sentence, ref GPGSV GSV)
        {
            try
            {
                GSV.Sentence = sentence;
                string[] terms = RemoveCheckSumLabel(sentence).Split(',');

                int msgNo = 0;
                // terms[1] is the total number of messages and terms[2] is the number of this
                // message, so "3,3" marks the last one.
                GSV.LastMessage = (terms[1] == terms[2]);
                msgNo = Convert.ToInt16(terms[2]);

                GSV.SatsInView = Convert.ToInt16(terms[3]);

                // The array is reallocated only on message 1 and only when the satellite count
                // changes. Later messages write into the same array, so if they arrive before any
                // message 1, Satellites is null and the resulting exception goes to Error.
                if (msgNo == 1)
                {
                    if (GSV.Satellites == null || GSV.SatsInView != GSV.Satellites.Length)
                    {
                        GSV.Satellites = new Satellite[GSV.SatsInView];
                        for (int n = 0; n < GSV.SatsInView; n++) GSV.Satellites[n] = new Satellite();
                    }
                }

                // A message number of 0 or no satellites in view leaves nothing to fill.
                if (msgNo == 0 || GSV.SatsInView == 0) return;

                int msgSats;
                // how many satellites are in this message
                if (GSV.LastMessage == false) msgSats = 4;
                else msgSats = GSV.SatsInView - ((msgNo - 1) * 4);

                // msgSats can be zero or negative when the count in view does not match the
                // message numbering, and then nothing is written.
                if (msgSats > 0)
                {
                    for (int n = 0; n < msgSats; n++)
                    {
                        // Each satellite takes four fields starting at terms[4]: id, elevation,
                        // azimuth and signal strength. The slot is n + (msgNo-1)*4, so message 2
                        // with n=1 fills slot 5 from terms[8..11].
                        GSV.Satellites[n + (msgNo - 1) * 4].Id = string.IsNullOrEmpty(terms[(n * 4) + 4]) ? 0 : Convert.ToInt16(terms[(n * 4) + 4]);
                        GSV.Satellites[n + (msgNo - 1) * 4].Elevation = string.IsNullOrEmpty(terms[(n * 4) + 5]) ? 0 : Convert.ToInt16(terms[(n * 4) + 5]);
                        GSV.Satellites[n + (msgNo - 1) * 4].Azimuth = string.IsNullOrEmpty(terms[(n * 4) + 6]) ? 0 : Convert.ToInt16(terms[(n * 4) + 6]);
                        GSV.Satellites[n + (msgNo - 1) * 4].SignalStrength = string.IsNullOrEmpty(terms[(n * 4) + 7]) ? 0 : Convert.ToInt16(terms[(n * 4) + 7]);
                    }
                }
            }
            catch (Exception exc)
            {
                OnError(exc, "GPGSV sentence parsing error!");
            }
        }

        /// <summary>
        /// Разбор пакета RMC
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public void ParseRMC(string sentence, ref GPRMC RMC)
        {
            try
            {
                RMC.Sentence = sentence;
                string[] terms = RemoveCheckSumLabel(sentence).Split(',');

                // Every RMC field is guarded by the array length, so a short sentence sets only
                // the fields it contains and leaves the rest of the record unchanged.
                if (terms.Length > 1 && terms[1].Length > 5)
                    RMC.TimeOfFix = terms[1].Substring(0, 2) + ":" + terms[1].Substring(2, 2) + ":" + terms[1].Substring(4);
                // "A" means ready, and any other value, including an empty one, means a problem.
                if (terms.Length > 2) RMC.Status = terms[2] == "A" ? GPSStatus.GPS_READY : GPSStatus.GPS_PROBLEM;
                // Latitude and longitude are set only when both direction fields are present.
                if (terms.Length > 6)
                {
                    RMC.Latitude = FractionalToDecimalDegrees(terms[3], terms[4]);
                    RMC.Longitude = FractionalToDecimalDegrees(terms[5], terms[6]);
                }
                if (terms.Length > 7 && !String.IsNullOrEmpty(terms[7])) RMC.Speed = Convert.ToDouble(terms[7], m_nfi);
                if (terms.Length > 8 && !String.IsNullOrEmpty(terms[8])) RMC.Course = Convert.ToDouble(terms[8], m_nfi);
                // A ddmmyy date becomes "dd/mm/20yy", with the century fixed to 20.
                if (terms.Length > 9 && terms[9].Length > 5)
                    RMC.DateOfFix = terms[9].Substring(0, 2) + "/" + terms[9].Substring(2, 2) + "/20" + terms[9].Substring(4);
                // Only the magnitude in terms[10] is read, and the direction in terms[11] does not
                // change the sign.
                if (terms.Length > 10 && !string.IsNullOrEmpty(terms[10])) RMC.MagneticVariation = Convert.ToDouble(terms[10], m_nfi);
            }
            catch (Exception exc)
            {
                OnError(exc, "GPRMC sentence parsing error!");
            }
        }

        /// <summary>
        /// Разбор пакета RME
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        public void ParseRME(string sentence, ref PGRME RME)
        {
            try
            {
                RME.Sentence = sentence;
                // The error values sit in terms 1, 3 and 5, and the unit fields between them are
                // skipped. Since terms[6] is never read, the checksum that stays on it does not
                // matter.
                string[] terms = sentence.Split(',');

                RME.EstHorisontalError = string.IsNullOrEmpty(terms[1]) ? 0 : Convert.ToDouble(terms[1], m_nfi);
                RME.EstVerticalError = string.IsNullOrEmpty(terms[3]) ? 0 : Convert.ToDouble(terms[3], m_nfi);
                RME.EstSphericalError = string.IsNullOrEmpty(terms[5]) ? 0 : Convert.ToDouble(terms[5], m_nfi);
            }
            catch (Exception exc)
            {
                OnError(exc, "PGRME sentence parsing error!");
            }
        }

        /// <summary>
        /// Конвертация позиции из градусы;минуты в градусы.
        /// </summary>
        /// <param name="DM">Координаты</param>
        /// <param name="Dir">Направление</param>
        private double FractionalToDecimalDegrees(string DM, string Dir)
        {
            try
            {
                // An empty value or direction gives 0.0. Any exception below also gives 0.0 and
                // does not raise Error, so a bad coordinate reads the same as a true zero.
                if (DM == "" || Dir == "")
                {
                    return 0.0;
                }

                // Example: "4807.038","N" gives start=4, S=0.038, M=7 and D=48, so the result is
                // 48 + 7.038/60 ≈ 48.1173. A value with no '.' makes start -1, the Substring
                // throws, and the method returns 0.0.
                int start = DM.IndexOf(".");
                string s = DM.Substring(start);
                double S = Convert.ToDouble(s, m_nfi);
                s = DM.Substring(start - 2, 2);
                double M = Convert.ToDouble(s, m_nfi);
                s = DM.Substring(0, start - 2);
                double D = Convert.ToDouble(s, m_nfi);

                // South and west give a negative number of decimal degrees.
                if (Dir == "S" || Dir == "W")
                    D = -(D + (M + S) / 60.0);
                else
                    D = D + (M + S) / 60.0;

                return D;
            }
            catch (System.Exception)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Обработчик ошибки
        /// </summary>
        /// <param name="exception">Исключение</param>
        /// <param name="message">Сообщение</param>
        private void OnError(Exception exception, string message)
        {
            // If no handler is attached, the error is dropped silently.
            if (Error != null)
                Error(this, exception, message);
        }

        /// <summary>
        /// Удаление контрольной суммы из NMEA пакета
        /// </summary>
        /// <param name="sentence">NMEA пакет</param>
        private static string RemoveCheckSumLabel(string sentence)
        {
            // The checksum is cut off only when '*' comes after the last comma, that is, when it
            // lies in the last field. For example, "...,A*6C" becomes "...,A".
            int i1 = sentence.LastIndexOf('*');
            int i2 = sentence.LastIndexOf(',');
            return (i1 > i2) ? sentence.Substring(0, i1) : sentence;
        }
    }
}
