/*
 * Abstract base for map shapes that holds an id, name, color and a list of LatLong vertices, and
 * leaves GetCenter to derived types. It offers a crossing-count point-in-polygon test, a planar
 * distance to the vertex chain converted to meters, a circle-proximity check and an MD5 checksum
 * of the coordinates. The checksum is computed on first read of ControlSum and cached in
 * m_controlSumm. Later edits to PointsList do not refresh it unless a derived class clears it
 * through the protected setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mitevo.Common.Geometry;
using SyteZa.MiteVo.GeoUtils;

namespace SyteZa.DORLELIO.Common
{
    [Serializable]
    public abstract class GeoObject       
    {
        /// <summary>
        /// Cache behind ControlSum; null or empty means the checksum has not been computed yet.
        /// </summary>
        private string m_controlSumm;

        public int Id { get; set; }

        public string Name { get; set; }


        public int Color { get; set; }

        /// <summary>
        /// Vertex order matters: PointInObject closes the ring, GetDistanceToPoint does not.
        /// </summary>
        public List<LatLong> PointsList { get; set; }

        public LatLong[] Points
        {
            get
            {
                return PointsList.ToArray();
            }
        }

        public string ControlSum
        {
            get
            {
                if (string.IsNullOrEmpty(m_controlSumm))
                {
                    m_controlSumm = GetCheckSum();
                }
                return m_controlSumm;
            }
            // Assigning null or an empty string makes the next get recompute the checksum from the
            // current points.
            protected set
            {
                m_controlSumm = value;
            }
        }

        protected GeoObject()
        {
            PointsList = new List<LatLong>();
            Name = string.Empty;
            Color = 0;
            Id = -1;
        }

        protected GeoObject(int id)
            : this()
        {
            Id = id;
        }

        protected GeoObject(int id, string name)
            : this(id)
        {
            Name = name;
        }

        protected GeoObject(int id, string name, int color)
            : this(id, name)
        {
            Color = color;
        }

        protected GeoObject(int id, string name, int color, List<LatLong> points)
            : this(id, name, color)
        {
            // Stores the caller's list itself, so later changes made through either reference are
            // seen by both.
            PointsList = points;
        }

        protected GeoObject(GeoObject geoObject)
        {
            Id = geoObject.Id;
            Name = geoObject.Name;
            Color = geoObject.Color;
            // Shares the source's list reference, as Copy does, so the two objects edit the same
            // vertices.
            PointsList = geoObject.PointsList;
        }

        public abstract LatLong GetCenter();

        public virtual bool PointInObject(LatLong point)
        {
            // Fewer than three vertices cannot enclose an area, so such shapes never contain a
            // point.
            if (PointsList.Count <= 2)
            {
                return false;
            }
            var inside = true;
            for (var i = 0; i < PointsList.Count; i++)
            {
                // Wraps the last vertex back to index 0 so the closing edge is also tested.
                var j = i == PointsList.Count - 1 ? 0 : i + 1;
                var pi = PointsList[i];
                var pj = PointsList[j];
                var xi = pi.Longitude;
                var yi = pi.Latitude;
                var xj = pj.Longitude;
                var yj = pj.Latitude;

                // The edge counts only if it straddles the point's latitude and the crossing lies
                // east of the point. A horizontal edge (yi == yj) always fails the first test, so
                // the division by zero is never evaluated.
                if (((point.Latitude > yi) == (point.Latitude <= yj)) &&
                      point.Longitude - xi < (point.Latitude - yi) * (xj - xi) / (yj - yi))
                {
                    inside = !inside;
                }
            }
            // inside starts true and flips once per crossing, so an odd count returns true.
            return !inside;
        }

        public virtual double GetDistanceToPoint(LatLong geoPoint)
        {
            var pointDbl = new PointDbl(geoPoint.Longitude, geoPoint.Latitude);
            var minDist = double.MaxValue;
            // Segments run between consecutive vertices only, with no closing edge; with fewer
            // than two points minDist stays double.MaxValue.
            for (int i = 0; i < PointsList.Count - 1; i++)
            {
                var p1 = new PointDbl(PointsList[i].Longitude, PointsList[i].Latitude);
                var p2 = new PointDbl(PointsList[i + 1].Longitude, PointsList[i + 1].Latitude);
                var p = GeometryHelper.GetProjectionOnLine(p1, p2, pointDbl);
                // If the projection falls outside the segment's bounding rectangle, the nearer
                // endpoint is used instead.
                var dist = GeometryHelper.IsPointInRectangle(p1, p2, p) ?
                    GeometryHelper.DistanceFromPointToPoint(pointDbl, p) :
                    Math.Min(GeometryHelper.DistanceFromPointToPoint(pointDbl, p1),
                             GeometryHelper.DistanceFromPointToPoint(pointDbl, p2));
                if (dist < minDist)
                {
                    minDist = dist;
                }
            }
            // minDist is in degrees; it is turned into meters by measuring from the origin to a
            // point offset by minDist along LatLong's first coordinate.
            return (double)GeoTools.CalculateDistance(new LatLong(0, 0), new LatLong(minDist, 0), GeoTools.Units.Meters);
        }

        public virtual bool IsInsideCircle(LatLong center, double radius)
        {
            // Radius is in kilometers; true if any single vertex lies strictly within it, and
            // false for an empty list.
            return PointsList.Any(geoPoint => GeoTools.CalculateDistance(center.Latitude, center.Longitude, geoPoint.Latitude, geoPoint.Longitude, GeoTools.Units.Kilometers) < radius);
        }

        public virtual void Copy(GeoObject other)
        {
            Id = other.Id;
            Name = other.Name;
            Color = other.Color;
            PointsList = other.PointsList;
        }

        public override string ToString()
        {
            return Name;
        }

        private string GetCheckSum()
        {
            var listOfDoubles = new List<byte>();
            foreach (var geoPoint in PointsList)
            {
                // Latitude then longitude of each point, so reordering the vertices changes the
                // hash.
                listOfDoubles.AddRange(BitConverter.GetBytes(geoPoint.Latitude));
                listOfDoubles.AddRange(BitConverter.GetBytes(geoPoint.Longitude));
            }
            var byteArray = listOfDoubles.ToArray();
            using (var stream = new MemoryStream(byteArray))
            {
                var md5 = new MD5CryptoServiceProvider();
                var hash = md5.ComputeHash(stream);
                var sb = new StringBuilder();
                foreach (byte t in hash)
                {
                    sb.Append(t.ToString("x2"));
                }
                // The 16-byte hash becomes 32 lowercase hex characters, which are then
                // upper-cased.
                return sb.ToString().ToUpper();
            }

        }
    }
}
