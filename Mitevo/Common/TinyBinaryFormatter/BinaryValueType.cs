namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// Kind of a serialized value; written as one byte before the payload.
	/// </summary>
	public enum BinaryValueType : byte
	{
		Null = 0,
		Object = 1,
		Array = 2,
		String = 3,
		Boolean = 4,
		Byte = 5,
		Int16 = 6,
		Int32 = 7,
		Int64 = 8,
		Single = 9,
		Double = 10,
		DateTime = 11
	}
}
