using System;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Options for formatting one value: write its type name, or put a byte[] into the binary side
	/// container instead of the text.
	/// </summary>
	[Flags]
	public enum ObjectFormatInfo
	{
		None = 0,
		WriteTypeInfo = 1,
		FormatAsBinary = 2
	}
}
