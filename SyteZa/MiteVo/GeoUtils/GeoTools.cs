using System;
using SyteZa.DORLELIO.Common;

namespace SyteZa.MiteVo.GeoUtils
{
    /// <summary>
    /// Great-circle (haversine) distance between two points on a sphere of the Earth's mean radius.
    /// </summary>
    public static class GeoTools
    {
        public enum Units
        {
            Kilometers,
            Meters
        }

        private const double EarthRadiusKm = 6371.0;

        public static decimal CalculateDistance(LatLong from, LatLong to, Units units)
        {
            return (decimal)CalculateDistance(from.Latitude, from.Longitude, to.Latitude, to.Longitude, units);
        }

        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, Units units)
        {
            var dLat = ToRadians(lat2 - lat1);
            var dLon = ToRadians(lon2 - lon1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == Units.Meters ? km * 1000 : km;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
