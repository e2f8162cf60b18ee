/*
 * GetValueType picks the kind of a value and GetFieldBinary writes its payload bytes.
 * GetFieldFromBinary reads a payload of a known kind back. IsPrimitive and PrimitiveSize tell
 * array code which kinds have a fixed size. The round trip is not type-exact: an enum, char or
 * Guid comes back as a string, an sbyte as Int16, a uint as Int64 and a decimal as a double, and
 * the caller's target type converts them back.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// Maps values to their BinaryValueType and to the bytes of their payload (little-endian
	/// scalars, UTF-8 strings without length, DateTime as ticks, enums as their names and decimal
	/// as double).
	/// </summary>
	public static class BinaryConverter
	{
		public static BinaryValueType GetValueType(object value)
		{
			if (value == null) return BinaryValueType.Null;
			// String is tested before IEnumerable because string is itself enumerable and would
			// otherwise be written as an array.
			if (value is string || value is Enum || value is char || value is Guid) return BinaryValueType.String;
			if (value is bool) return BinaryValueType.Boolean;
			if (value is byte) return BinaryValueType.Byte;
			// Smaller unsigned and signed types move up to the next wider kind so every value
			// fits.
			if (value is short || value is sbyte) return BinaryValueType.Int16;
			if (value is int || value is ushort) return BinaryValueType.Int32;
			// A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException.
			if (value is long || value is uint || value is ulong) return BinaryValueType.Int64;
			if (value is float) return BinaryValueType.Single;
			// Decimal is stored as a double and can lose digits.
			if (value is double || value is decimal) return BinaryValueType.Double;
			if (value is DateTime) return BinaryValueType.DateTime;
			if (value is IEnumerable || value is BinaryArray) return BinaryValueType.Array;
			return BinaryValueType.Object;
		}

		public static byte[] GetFieldBinary(object value)
		{
			return GetFieldBinary(value, GetValueType(value));
		}

		public static byte[] GetFieldBinary(object value, BinaryValueType type)
		{
			var inv = CultureInfo.InvariantCulture;
			switch (type)
			{
				case BinaryValueType.Null: return new byte[0];
				// Enums are written by name, so DayOfWeek.Monday becomes "Monday"; a char 'A'
				// becomes "A".
				case BinaryValueType.String: return value == null ? new byte[0] : ToBinary(Convert.ToString(value, inv));
				case BinaryValueType.Boolean: return BitConverter.GetBytes(Convert.ToBoolean(value, inv));
				case BinaryValueType.Byte: return new[] { Convert.ToByte(value, inv) };
				case BinaryValueType.Int16: return BitConverter.GetBytes(Convert.ToInt16(value, inv));
				case BinaryValueType.Int32: return BitConverter.GetBytes(Convert.ToInt32(value, inv));
				case BinaryValueType.Int64: return BitConverter.GetBytes(Convert.ToInt64(value, inv));
				case BinaryValueType.Single: return BitConverter.GetBytes(Convert.ToSingle(value, inv));
				case BinaryValueType.Double: return BitConverter.GetBytes(Convert.ToDouble(value, inv));
				// Only the ticks are stored, so DateTime.Kind is lost and comes back as
				// Unspecified.
				case BinaryValueType.DateTime: return BitConverter.GetBytes(value == null ? 0L : ((DateTime)value).Ticks);
				// An existing BinaryObject or BinaryArray is written as it is rather than wrapped
				// again.
				case BinaryValueType.Object: return (value as BinaryObject ?? new BinaryObject(value)).GetBinary();
				case BinaryValueType.Array: return (value as BinaryArray ?? new BinaryArray((IEnumerable)value)).GetBinary();
			}
			throw new NotSupportedException("Unknown binary value type " + type);
		}

		public static object GetFieldFromBinary(byte[] binary, BinaryValueType type)
		{
			switch (type)
			{
				case BinaryValueType.Null: return null;
				case BinaryValueType.String: return ToString(binary);
				case BinaryValueType.Boolean: return BitConverter.ToBoolean(binary, 0);
				// Each fixed-size kind needs enough bytes, for example 4 for Int32; shorter arrays
				// throw.
				case BinaryValueType.Byte: return binary[0];
				case BinaryValueType.Int16: return BitConverter.ToInt16(binary, 0);
				case BinaryValueType.Int32: return BitConverter.ToInt32(binary, 0);
				case BinaryValueType.Int64: return BitConverter.ToInt64(binary, 0);
				case BinaryValueType.Single: return BitConverter.ToSingle(binary, 0);
				case BinaryValueType.Double: return BitConverter.ToDouble(binary, 0);
				case BinaryValueType.DateTime: return new DateTime(BitConverter.ToInt64(binary, 0));
				case BinaryValueType.Object: return new BinaryObject(binary);
				case BinaryValueType.Array: return new BinaryArray(binary);
			}
			throw new NotSupportedException("Unknown binary value type " + type);
		}

		public static byte[] ToBinary(string value)
		{
			return Encoding.UTF8.GetBytes(value);
		}

		public static string ToString(byte[] data)
		{
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Fixed-size kinds, written in arrays without a length prefix.
		/// </summary>
		public static bool IsPrimitive(this BinaryValueType type)
		{
			// Null also counts as primitive here, with size 0.
			return type != BinaryValueType.String && type != BinaryValueType.Object && type != BinaryValueType.Array;
		}

		public static int PrimitiveSize(this BinaryValueType type)
		{
			switch (type)
			{
				case BinaryValueType.Boolean:
				case BinaryValueType.Byte: return 1;
				case BinaryValueType.Int16: return 2;
				case BinaryValueType.Int32:
				case BinaryValueType.Single: return 4;
				case BinaryValueType.Int64:
				case BinaryValueType.Double:
				case BinaryValueType.DateTime: return 8;
			}
			// 0 for String, Object, Array and Null, which have no fixed size.
			return 0;
		}
	}
}
