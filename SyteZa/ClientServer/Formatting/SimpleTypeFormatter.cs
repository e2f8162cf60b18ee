using System;
using System.Linq;

namespace SyteZa.ClientServer.Formatting
{
	/// <summary>
	/// Names a type by its full name without assembly names (generic arguments and array
	/// elements too), and finds it again in the loaded assemblies.
	/// </summary>
	public class SimpleTypeFormatter : TypeFormatter
	{
		public override string GetTypeName(Type type)
		{
			if (type.IsArray)
			{
				return GetTypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
			}
			if (type.IsGenericType && !type.IsGenericTypeDefinition)
			{
				return type.GetGenericTypeDefinition().FullName + "[" +
					string.Join(",", type.GetGenericArguments().Select(t => "[" + GetTypeName(t) + "]").ToArray()) + "]";
			}
			return type.FullName;
		}

		public override Type GetType(string typeName)
		{
			var type = Type.GetType(typeName);
			if (type != null) return type;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if ((type = assembly.GetType(typeName)) != null) return type;
			}
			throw new TypeLoadException("Type " + typeName + " is not found");
		}
	}
}
