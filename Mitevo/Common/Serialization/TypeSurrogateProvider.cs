using System;
using SyteZa.ClientServer.Formatting;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Formats a Type as its name given by TypeFormatter.Instance.
	/// </summary>
	public class TypeSurrogateProvider : ILateSurrogateProvider
	{
		public Type GetSurrogateType()
		{
			return typeof(string);
		}

		public object GetSurrogate(object realObject)
		{
			return TypeFormatter.Instance.GetTypeName((Type)realObject);
		}

		public object CreateRealObject(object surrogateObject)
		{
			return TypeFormatter.Instance.GetType((string)surrogateObject);
		}
	}
}
