using System;
using System.Reflection;

namespace SyteZa.Reflection
{
	/// <summary>
	/// Reads the descriptive attributes of an assembly; an attribute that is not set gives an empty string.
	/// </summary>
	public static class AssemblyHelper
	{
		public static string Product(Assembly assembly)
		{
			var attribute = GetAttribute<AssemblyProductAttribute>(assembly);
			return attribute != null ? attribute.Product : string.Empty;
		}

		public static string Copyright(Assembly assembly)
		{
			var attribute = GetAttribute<AssemblyCopyrightAttribute>(assembly);
			return attribute != null ? attribute.Copyright : string.Empty;
		}

		private static T GetAttribute<T>(Assembly assembly) where T : Attribute
		{
			object[] attributes = assembly.GetCustomAttributes(typeof(T), false);
			return attributes.Length > 0 ? (T)attributes[0] : null;
		}
	}
}
