using System;
using System.Globalization;

namespace SyteZa.DORLELIO.Common
{
    public class LatLong
    {
        public const double MinLatitude = -90.0;
        public const double MinLongitude = -180.0;
        public const double MaxLatitude = 90.0;
        public const double MaxLongitude = 180.0;

        private const double Epsilon = 0.00001;
        /// <summary>
        /// A new point defaults to (90, 180), which IsValid rejects.
        /// </summary>
        private double m_latitude = MaxLatitude;
        private double m_longitude = MaxLongitude;

        public LatLong()
        { }

        public LatLong(double lat, double lon)
        {
            m_latitude = lat;
            m_longitude = lon;
        }

        public LatLong(string latLong)
        {
            if (string.IsNullOrEmpty(latLong))
                return;
            var parts = latLong.Split(';');

            if (parts.Length != 2)
                throw new ArgumentException("latLong must contain two values separated by ;");
            // The invariant culture is used, so decimals are read with a dot separator.
            m_latitude = double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture);
            m_longitude = double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public LatLong(LatLong latLong)
        {
            if (latLong == null) throw new ArgumentNullException("latLong");

            m_latitude = latLong.Latitude;
            m_longitude = latLong.Longitude;
        }

        public double Latitude
        {
            get { return m_latitude; }
            set { m_latitude = value; }
        }

        public double Longitude
        {
            get { return m_longitude; }
            set { m_longitude = value; }
        }

        public bool IsValid
        {
            get
            {
                // Strict bounds: a point exactly on a pole or at ±180 is invalid. (0,0) and
                // (-1,-1), within 1e-5, count as unset.
                return Math.Abs(m_latitude) < MaxLatitude
                    && Math.Abs(m_longitude) < MaxLongitude
                    && !Equals(new LatLong(0, 0))
                    && !Equals(new LatLong(-1, -1));
            }
        }

        public static LatLong Invalid
        {
            // 200 is out of range, so this point always fails IsValid.
            get { return new LatLong(200.0, 200.0); }
        }

        public override string ToString()
        {
            return "Latitude = " + m_latitude + "  Longitude = " + m_longitude;
        }

        #region equality overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(LatLong)) return false;
            return Equals((LatLong)obj);
        }

        public bool Equals(LatLong obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            // Points within 1e-5 degrees on each axis are equal, so equality is not transitive
            // across chains of near points.
            return Math.Abs(obj.m_latitude - m_latitude) < Epsilon && Math.Abs(obj.m_longitude - m_longitude) < Epsilon;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Rounds to three decimals, so two points counted equal can still fall on either
                // side of a rounding step and hash differently.
                return ((int)(Math.Round(m_latitude, 3) * 1000) * 397) ^ (int)(Math.Round(m_longitude, 3) * 1000);
            }
        }
        #endregion

    }
}
