/*
 * A key and a value exposed as object, without their types.
 */
namespace Mitevo.Common.Data
{
	public interface IKeyValue
	{
		object Key { get; }

		object Value { get; }
	}
}
