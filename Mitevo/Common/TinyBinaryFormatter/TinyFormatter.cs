/*
 * Serialize wraps the root in a BinaryObject. Deserialize creates the target and then fills each
 * of its properties that has a matching field. ConvertValue maps each raw value to the property's
 * type, recursing into nested objects and arrays.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// Turns an object graph into bytes (the root is a BinaryObject) and back. Members declared as
	/// object keep the raw decoded value: a primitive, a BinaryObject or a BinaryArray, which the
	/// caller decodes later with the overloads below.
	/// </summary>
	public static class TinyFormatter
	{
		public static byte[] Serialize(object obj)
		{
			return new BinaryObject(obj).GetBinary();
		}

		public static T Deserialize<T>(byte[] data)
		{
			return (T)Deserialize(new BinaryObject(data), typeof(T));
		}

		public static T Deserialize<T>(BinaryObject obj)
		{
			return (T)Deserialize(obj, typeof(T));
		}

		public static T Deserialize<T>(BinaryArray array)
		{
			return (T)Deserialize(array, typeof(T));
		}

		public static object Deserialize(BinaryObject obj, Type type)
		{
			// true allows a private parameterless constructor.
			var instance = Activator.CreateInstance(type, true);
			foreach (var property in BinaryObject.GetProperties(type))
			{
				var field = obj.GetField(property.Name);
				// A property with no stored field keeps its default value.
				if (field != null)
				{
					property.GetSetMethod(true).Invoke(instance, new[] { ConvertValue(field.Value, property.PropertyType) });
				}
			}
			return instance;
		}

		public static object Deserialize(BinaryArray array, Type type)
		{
			var items = array.Array;
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var result = Array.CreateInstance(elementType, items.Length);
				for (int i = 0; i < items.Length; i++)
				{
					result.SetValue(ConvertValue(items[i], elementType), i);
				}
				return result;
			}
			// A non-array target must be an IList that can be created empty. List<int> gives int
			// items; a non-generic list gives object items.
			var list = (IList)Activator.CreateInstance(type, true);
			var itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
			foreach (var item in items)
			{
				list.Add(ConvertValue(item, itemType));
			}
			return list;
		}

		private static object ConvertValue(object raw, Type type)
		{
			// Example: a null stored for an int property becomes 0.
			if (raw == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			// Object targets and values that already fit the target are used as they are.
			if (type == typeof(object) || type.IsInstanceOfType(raw)) return raw;
			if (raw is BinaryObject) return Deserialize((BinaryObject)raw, type);
			if (raw is BinaryArray) return Deserialize((BinaryArray)raw, type);
			var underlying = Nullable.GetUnderlyingType(type);
			// For int? the value is converted as an int.
			if (underlying != null) return ConvertValue(raw, underlying);
			// Enums are parsed from the stored name, ignoring case, so "monday" becomes Monday.
			if (type.IsEnum) return Enum.Parse(type, raw.ToString(), true);
			if (type == typeof(Guid)) return new Guid(raw.ToString());
			// Narrows widened values back, for example an Int16 to an sbyte property; values out
			// of range throw.
			return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
		}
	}
}
