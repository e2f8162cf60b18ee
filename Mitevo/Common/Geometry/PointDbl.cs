using System;

namespace Mitevo.Common.Geometry
{
	public struct PointDbl
	{
		public PointDbl(double x, double y) : this()
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }

		public double Y { get; set; }

		/// <summary>
		/// True when both coordinates differ by no more than accuracy.
		/// </summary>
		public bool Equals(PointDbl other, double accuracy)
		{
			return Math.Abs(X - other.X) <= accuracy && Math.Abs(Y - other.Y) <= accuracy;
		}
	}
}
