using System;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// Marker attribute with no data; its presence alone is what matters.
	/// </summary>
	public class IgnoreSerializationAttribute : System.Attribute
	{
		public IgnoreSerializationAttribute()
		{
		}
	}
}
