using System;
using System.Linq;

namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// A district of the city: a geozone polygon that may lie inside a parent district.
    /// </summary>
    [Serializable]
    public class District : GeoObject
    {
        public District()
        {
        }

        public District Parent { get; set; }

        /// <summary>
        /// Mean of the vertices; a district without points has the invalid default point.
        /// </summary>
        public override LatLong GetCenter()
        {
            if (PointsList == null || PointsList.Count == 0)
            {
                return new LatLong();
            }
            return new LatLong(PointsList.Average(p => p.Latitude), PointsList.Average(p => p.Longitude));
        }
    }
}
