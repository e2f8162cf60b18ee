/*
 * Numbers the client kinds with explicit values 0 to 3.
 */
namespace SyteZa.MiteVo.Enums
{
	public enum ClientType
	{
		Pocket = 0,
		Mobile = 1,
		GPSDevice = 2,
		Unknown = 3,
	}
}
