/*
 * Describes a named circular zone around a position and tells whether a driver is inside it.
 */
using System;
using SyteZa.DORLELIO.Common;

namespace SyteZa.MiteVo.GeoUtils
{
    [Serializable]
    public class TransferPoint
    {
        public TransferPoint()
        {
        }

        public TransferPoint(int id, string name, decimal radius, LatLong position)
        {
            Id = id;
            Name = name;
            Radius = radius;
            Position = position;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Radius { get; set; }

        public LatLong Position { get; set; }

        public bool IsDriverInPoint(LatLong driverPosition)
        {
        	decimal distance = GeoTools.CalculateDistance(Position, driverPosition, GeoTools.Units.Kilometers);
        	// Radius is read as kilometers, the unit asked for above. A driver exactly on the edge
        	// counts, so Radius 0.5 and distance 0.5 give true.
        	return Radius >= distance;
        }
    }
}
