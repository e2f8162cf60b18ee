using System;
using System.Collections.Generic;

namespace Mitevo.Common.Geometry
{
	public static class GeometryHelper
	{
		#region Circle

		/// <summary>
		/// Determines if the specified point is located in the circle area
		/// </summary>
		/// <param name="pointX">The X coord of the point being checked</param>
		/// <param name="pointY">The Y coord of the point being checked</param>
		/// <param name="centerX">The X coord of the circle center</param>
		/// <param name="centerY">The Y cord of the circle center</param>
		/// <param name="radius">The radius of the circle</param>
		/// <returns>true if the specified point is inside the circle area</returns>
		public static bool PointInCircle(double pointX, double pointY, double centerX, double centerY, double radius)
		{
			// The boundary counts as inside: a point at distance 5 from the centre with radius 5
			// returns true.
			return Math.Sqrt(((centerX - pointX) * (centerX - pointX) + (centerY - pointY) * (centerY - pointY))) <= radius;
		}
		#endregion

		#region Polygon
		/// <summary>
		/// Determines if the specified point is located in the polygon area
		/// </summary>
		/// <param name="xp">The X coord of the point being checked</param>
		/// <param name="yp">The Y coord of the point being checked</param>
		/// <param name="x">The X coords of the polygon</param>
		/// <param name="y">The Y coords of the polygon</param>
		/// <returns>true if the specified point is inside the polygon area</returns>
		public static bool PointInPolygon(double xp, double yp, IList<double> x, IList<double> y)
		{
			// Fewer than three vertices cannot enclose any area.
			if (x.Count <= 2 || y.Count <= 2)
			{
				return false;
			}

			// The flag starts true and flips once per edge crossed by a ray, so it ends false
			// after an odd number of crossings, which means inside.
			bool secantCount = true;
			for (int i = 0; i < x.Count; i++)
			{
				int j;
				if (i == x.Count - 1)
				{
					j = 0;
				}
				else
				{
					j = i + 1;
				}

				double x1 = x[i];
				double y1 = y[i];

				double x2 = x[j];
				double y2 = y[j];


				bool condition1 = yp > y1;
				bool condition2 = yp <= y2;
				// Edges where y1 equals y2 give a division by zero, producing infinity or NaN; the
				// condition1/condition2 test decides whether they count.
				bool condition3 = (xp - x1) < (yp - y1) * (x2 - x1) / (y2 - y1);

				if (condition1 == condition2 && condition3)
				{
					secantCount = !secantCount;
				}
			}
			return !secantCount;
		}

		/// <summary>
		/// Determines if the specified polygon is convex
		/// </summary>
		/// <param name="xArray">The X coords of the polygon</param>
		/// <param name="yArray">The Y coords of the polygon</param>
		/// <returns>true if the polygon is convex</returns>
		public static bool IsPolygonConvex(IList<double> xArray, IList<double> yArray)
		{
			if (xArray.Count <= 2 || yArray.Count <= 2)
			{
				return false;
			}

			IList<double> x = new List<double>(xArray);
			IList<double> y = new List<double>(yArray);

			// len is the index of the last vertex; edges are taken from i to i+1 for i up to len.
			int len = x.Count - 1;

			// The first vertex is appended, so edge len is the closing edge back to vertex 0.
			x.Add(x[0]);
			y.Add(y[0]);

			for (int i = 0; i <= len; i++)
			{
				for (int j = 0; j <= len - 1; j++)
				{
					// For each edge, every pair of vertices not on that edge must lie on the same
					// side of its line.
					if (j != i && j != i + 1)
					{
						for (int k = j + 1; k <= len; k++)
						{
							if (k != i && k != i + 1)
							{
								if (!IsPointsOnOneSide(x[k], y[k], x[j], y[j], x[i], y[i], x[i + 1], y[i + 1]))
								{
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true if the specified points are located on one side of the specified line
		/// </summary>
		/// <param name="x1">The X coord of the first point</param>
		/// <param name="y1">The Y coord of the first point</param>
		/// <param name="x2">The X coord of the second point</param>
		/// <param name="y2">The Y coord of the second point</param>
		/// <param name="xL1">The first point of the line</param>
		/// <param name="yL1">The first point of the line</param>
		/// <param name="xL2">The second point of the line</param>
		/// <param name="yL2">The second point of the line</param>
		public static bool IsPointsOnOneSide(double x1, double y1, double x2, double y2, double xL1, double yL1, double xL2, double yL2)
		{
			// This condition is true exactly when the line is not vertical, so the slope division
			// is safe inside the branch.
			if (xL1 < xL2 || xL1 > xL2)
			{
				return (y1 - yL1 + (yL1 - yL2) * (x1 - xL1) / (xL2 - xL1)) * (y2 - yL1 + (yL1 - yL2) * (x2 - xL1) / (xL2 - xL1)) >= 0;
			}
			else
			{
				// For a vertical line, the x offsets are measured from each endpoint; the two
				// endpoints share an x value, so this is a side test.
				return (x1 - xL1) * (x2 - xL2) >= 0;
			}
		}

		/// <summary>
		/// Returns the centroid, or center of gravity, of the specified polygon
		/// </summary>
		/// <param name="xArray">The X coords of the polygon</param>
		/// <param name="yArray">The Y coords of the polygon</param>
		/// <param name="xp">The X coord of the centroid</param>
		/// <param name="yp">The Y cord of the centroid</param>
		public static void CentroidOfPolygon(IList<double> xArray, IList<double> yArray, out double xp, out double yp)
		{
			if (xArray.Count <= 2 || yArray.Count <= 2)
			{
				xp = yp = 0;
				return;
			}

			IList<double> x = new List<double>(xArray);
			IList<double> y = new List<double>(yArray);
			// The first vertex is appended, so the loop below also adds the closing term from the
			// last vertex back to the first.
			x.Add(x[0]);
			y.Add(y[0]);

			double a;
			double s = 0;
			xp = yp = 0;
			int i;

			// Shoelace terms: a is twice the signed area of the triangle formed with the origin;
			// for the unit square, s comes out to 1.
			for (i = 0; i < x.Count - 1; i++)
			{
				a = x[i] * y[i + 1] - x[i + 1] * y[i];
				xp += (x[i] + x[i + 1]) * a;
				yp += (y[i] + y[i + 1]) * a;
				s += a;
			}

			s /= 2;
			a = 6 * s;
			// A degenerate polygon with zero area divides by zero here and yields NaN or infinity.
			xp /= a;
			yp /= a;
		}

		public static bool DoSegmentsCross<T>(T point11, T point12, T point21, T point22, ICoordinateProvider<T> coordinateProvider)
		{
			return DoSegmentsCross(coordinateProvider.GetX(point11), coordinateProvider.GetY(point11),
								   coordinateProvider.GetX(point12), coordinateProvider.GetY(point12),
								   coordinateProvider.GetX(point21), coordinateProvider.GetY(point21),
								   coordinateProvider.GetX(point22), coordinateProvider.GetY(point22));

		}

		public static bool DoSegmentsCross(double x1, double y1, double x2, double y2, double x3, double y3, double x4,
												 double y4)
		{
			// Cross products of each endpoint with the other segment's line; a crossing needs
			// strict opposite signs for both segments.
			double v34_1 = (x3 - x1) * (y2 - y1) - (y3 - y1) * (x2 - x1);
			double v34_2 = (x4 - x1) * (y2 - y1) - (y4 - y1) * (x2 - x1);
			double v12_3 = (x1 - x3) * (y4 - y3) - (y1 - y3) * (x4 - x3);
			double v12_4 = (x2 - x3) * (y4 - y3) - (y2 - y3) * (x4 - x3);

			// Touching, collinear or shared-endpoint segments give a zero product and do not count
			// as crossing.
			bool res = (v34_1 * v34_2 < 0) && (v12_3 * v12_4 < 0);
			return res;
		}

		public static bool IsPolygonSimple(IList<double> xArray, IList<double> yArray)
		{
			if (xArray.Count <= 2 || yArray.Count <= 2)
			{
				return false;
			}

			int pointCount = xArray.Count;
			IList<double> tmpX = new List<double>();
			IList<double> tmpY = new List<double>();

			for (int i = 0; i < pointCount; i++)
			{
				int j = (i + 1) % pointCount;
				// A vertex is dropped only when it repeats the next vertex.
				if (xArray[i] != xArray[j] || yArray[i] != yArray[j])
				{
					tmpY.Add(yArray[i]);
					tmpX.Add(xArray[i]);
				}
			}
			pointCount = tmpX.Count;

			for (int k = 0; k < pointCount - 1; k++)
			{
				for (int i = k + 1; i < pointCount; i++)
				{
					int j = (i + 1) % pointCount;

					// Adjacent edges share a vertex and are excluded so that their common endpoint
					// is not reported as a self-intersection.
					if (DoSegmentsCross(tmpX[k], tmpY[k], tmpX[k + 1], tmpY[k + 1], tmpX[i], tmpY[i], tmpX[j], tmpY[j]) && ((i != k + 1) && (k != (i + 1) % pointCount)))
					{
						return false;
					}
				}
			}

			return true;
		}

		public static void CentroidOfPolygon(IList<PointDbl> polygonPoints, out double xp, out double yp)
		{
			IList<double> x = new List<double>();
			IList<double> y = new List<double>();
			foreach (PointDbl p in polygonPoints)
			{
				x.Add(p.X);
				y.Add(p.Y);
			}

			CentroidOfPolygon(x, y, out xp, out yp);
		}

		public static bool DoSegmentsCross(PointDbl point1, PointDbl point2, PointDbl point3, PointDbl point4)
		{
			return DoSegmentsCross(point1.X, point1.Y, point2.X, point2.Y, point3.X, point3.Y, point4.X, point4.Y);
		}

		public static bool IsSegmentCrossingPolygon(IList<PointDbl> points, PointDbl initialPoint, PointDbl endPoint)
		{
			// Edges run between consecutive points; for i = 0 it is the closing edge from the last
			// point back to the first.
			for (int i = 0; i < points.Count; i++)
			{
				if (DoSegmentsCross(initialPoint, endPoint, points[(i + points.Count - 1) % points.Count], points[i]))
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Common
		/// <summary>
		/// Solves |P1 + t·d|² = r² with the circle shifted to the origin; the three branches pick
		/// the closest point on the segment at t≤0, 0&lt;t&lt;1 or t≥1.
		/// </summary>
		public static bool LineIntersectsCircle(double circleX, double circleY, double circleRadius, double lineX1,
												double lineY1, double lineX2, double lineY2)
		{
			lineX1 -= circleX;
			lineX2 -= circleX;
			lineY1 -= circleY;
			lineY2 -= circleY;

			double dx, dy;
			dx = lineX2 - lineX1;
			dy = lineY2 - lineY1;

			double a, b, c;
			a = dx * dx + dy * dy;
			b = 2 * (lineX1 * dx + lineY1 * dy);
			c = lineX1 * lineX1 + lineY1 * lineY1 - circleRadius * circleRadius;

			// Closest approach is at P1, so the test is whether P1 lies strictly inside the
			// circle.
			if (-b < 0)
				return (c < 0);

			// Closest approach is inside the segment, so a negative discriminant-style value means
			// the line comes within the radius.
			if (-b < (2 * a))
				return (4 * a * c - b * b) < 0;

			// a+b+c is the value at t=1, meaning the test is whether P2 lies inside.
			return (a + b + c < 0);
		}

		public static bool IsPointInRectangle(PointDbl point1, PointDbl point2, PointDbl point)
		{
			PointDbl minPoint = new PointDbl();
			PointDbl maxPoint = new PointDbl();

			if (point1.X > point2.X)
			{
				minPoint.X = point2.X;
				maxPoint.X = point1.X;
			}
			else
			{
				minPoint.X = point1.X;
				maxPoint.X = point2.X;
			}

			if (point1.Y > point2.Y)
			{
				// On the Y axis, min holds the larger value and max the smaller; the final
				// comparison is written to match that inversion.
				minPoint.Y = point1.Y;
				maxPoint.Y = point2.Y;
			}
			else
			{
				minPoint.Y = point2.Y;
				maxPoint.Y = point1.Y;
			}

			return (point.X >= minPoint.X && point.X <= maxPoint.X && point.Y <= minPoint.Y && point.Y >= maxPoint.Y);
		}

		public static bool IsPointOnLine(PointDbl beginLine, PointDbl endLine, PointDbl point, double accuracy)
		{
			if (point.Equals(beginLine, accuracy) || point.Equals(endLine, accuracy))
			{
				return true;
			}

			// A point lies on the segment when its distances to both ends add up to the segment
			// length, within the given accuracy.
			return Math.Abs(Math.Sqrt((point.X - beginLine.X) * (point.X - beginLine.X) + (point.Y - beginLine.Y) * (point.Y - beginLine.Y)) + Math.Sqrt((point.X - endLine.X) * (point.X - endLine.X) + (point.Y - endLine.Y) * (point.Y - endLine.Y)) - Math.Sqrt((beginLine.X - endLine.X) * (beginLine.X - endLine.X) + (beginLine.Y - endLine.Y) * (beginLine.Y - endLine.Y))) <= accuracy;
		}

		public static PointDbl GetProjectionOnLine(PointDbl beginLine, PointDbl endLine, PointDbl point)
		{
			double distance = DistanceFromPointToPoint(beginLine, endLine);
			// A near-zero-length segment has no direction, so its start point is returned.
			if (distance < 0.00000001)
			{
				return beginLine;
			}

			double d = (endLine.X - beginLine.X) * (point.X - beginLine.X) + (endLine.Y - beginLine.Y) * (point.Y - beginLine.Y);
			// d/|AB|² is the projection parameter t; the point is not clamped to the segment, so t
			// may be outside 0..1.
			double x = d / (distance * distance) * (endLine.X - beginLine.X) + beginLine.X;
			double y = d / (distance * distance) * (endLine.Y - beginLine.Y) + beginLine.Y;
			return new PointDbl()
					   {
						   X = x,
						   Y = y
					   };
		}

		public static bool PointInConcavePolygon(PointDbl point, IList<PointDbl> polygonPoints)
		{
			if (polygonPoints.Count <= 2)
			{
				return false;
			}

			int count = 0;
			int i = 0;
			// j trails i, so every edge, including the closing edge from last to first, is visited
			// once.
			int j = polygonPoints.Count - 1;

			while (i < polygonPoints.Count)
			{
				// The half-open comparison counts a vertex lying exactly on the ray's height only
				// once and skips horizontal edges, which also avoids division by zero.
				if ((polygonPoints[i].Y <= point.Y) && (point.Y < polygonPoints[j].Y) ||
					(polygonPoints[j].Y <= point.Y) && (point.Y < polygonPoints[i].Y))
				{
					if (point.X > (polygonPoints[j].X - polygonPoints[i].X) * (point.Y - polygonPoints[i].Y) / (polygonPoints[j].Y - polygonPoints[i].Y) + polygonPoints[i].X)
					{
						count++;
					}
				}
				j = i++;
			}
			return (count % 2) == 1;
		}

		public static double DistanceFromPointToPoint(PointDbl point1, PointDbl point2)
		{
			return Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) + (point2.Y - point1.Y) * (point2.Y - point1.Y));
		}

		/// <summary>
		/// Returns the convex hull of a set of points, dependent on the ICoordinateProvider implementation
		/// </summary>
		/// <typeparam name="T">Type of the points of the set</typeparam>
		/// <param name="coordinateProvider">The coordinate provider - needed for resolving the coordinates of an object of type T</param>
		/// <param name="points">The points of the set</param>
		/// <returns>An array of the points which compose the convex hull</returns>
		public static T[] GetConvexHull<T>(ICoordinateProvider<T> coordinateProvider, T[] points)
		{
			// The input is copied so that sorting does not reorder the caller's array.
			points = (T[])points.Clone();
			if (points.Length < 3)
			{
				return points;
			}

			// Sorting is by x only; ties keep whatever order the sort gives, since y is not
			// compared.
			Array.Sort(points, (item1, item2) =>
			{
				double difference = coordinateProvider.GetX(item1) - coordinateProvider.GetX(item2);
				if (difference > 0)
					return 1;
				if (difference < 0)
					return -1;
				return 0;
			});

			// Monotone chain: the lower hull is built forward, then the upper hull backward, in
			// one stack of size n+1.
			T[] stack = new T[points.Length + 1];
			int startIndex = 0;
			int count = 0;

			for (int i = 0; i < points.Length; i++)
			{
				AddPointToConvexHull(coordinateProvider, ref count, startIndex, stack, points[i]);
			}

			// The upper pass may not pop points that belong to the finished lower hull.
			startIndex = count - 1;
			for (int i = points.Length - 2; i >= 0; i--)
			{
				// The walk starts at n-2 because the last point already ends the lower hull; the
				// first point is pushed again at the end, so it appears twice in the result.
				AddPointToConvexHull(coordinateProvider, ref count, startIndex, stack, points[i]);
			}

			T[] result = new T[count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = stack[i];
			}

			return result;
		}

		private static void AddPointToConvexHull<T>(ICoordinateProvider<T> coordinateProvider, ref int count, int startIndex, T[] stack, T point)
		{
			double vX1;
			double vY1;
			double vX;
			double vY;
			double mul;

			while ((count - startIndex) >= 2)
			{
				vX1 = coordinateProvider.GetX(stack[count - 1]) - coordinateProvider.GetX(stack[count - 2]);
				vY1 = coordinateProvider.GetY(stack[count - 1]) - coordinateProvider.GetY(stack[count - 2]);
				vX = coordinateProvider.GetX(point) - coordinateProvider.GetX(stack[count - 1]);
				vY = coordinateProvider.GetY(point) - coordinateProvider.GetY(stack[count - 1]);

				mul = vX1*vY - vX*vY1;

				// Points that turn clockwise or lie nearly on the line, with a cross product below
				// the tolerance, are popped; only left turns stay.
				if (!(mul < D_ACCURACY))
				{
					break;
				}

				count--;
			}
			stack[count++] = point;
		}

		private const double D_ACCURACY = 0.00000001;
		#endregion
	}
}
