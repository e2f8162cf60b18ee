using System;
using System.Reflection;

namespace SyteZa
{
	/// <summary>
	/// Enum helpers that the Compact Framework lacks.
	/// </summary>
	public static class EnumEx
	{
		/// <summary>
		/// The values of the enum type in the order they are declared.
		/// </summary>
		public static Array GetValues(Type enumType)
		{
			if (enumType == null || !enumType.IsEnum)
				throw new ArgumentException("Type is not an enum", "enumType");

			FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
			Array values = Array.CreateInstance(enumType, fields.Length);
			for (int i = 0; i < fields.Length; i++)
				values.SetValue(fields[i].GetValue(null), i);

			return values;
		}
	}
}
