/*
 * Sets a value on an instance without needing to know the member behind it.
 */
namespace Mitevo.Common.Serialization
{
	public interface IValueSetter
	{
		void SetValue(object instance, object value);
	}
}
