/*
 * Reads the X and Y coordinates out of a point of any type T.
 */
namespace Mitevo.Common.Geometry
{
	public interface ICoordinateProvider<T>
	{
		double GetX(T point);

		double GetY(T point);
	}
}
