using SyteZa.ClientServer.Formatting;
using System;

namespace SyteZa.ClientServer.Formatting
{
	/// <summary>
	/// Marker attribute with no data; its presence alone is what matters.
	/// </summary>
	public class FormatAsBinaryAttribute : Attribute
	{
		public FormatAsBinaryAttribute()
		{
		}
	}
}
