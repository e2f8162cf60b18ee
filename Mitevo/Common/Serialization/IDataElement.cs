using System;
using System.Collections.Generic;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// One formatted member of a type: its name in the text, its declared type and access to it.
	/// </summary>
	public interface IDataElement : IValueSetter
	{
		string Name { get; }

		Type Type { get; }

		object GetValue(object instance);

		IEnumerable<T> GetCustomAttributes<T>() where T : Attribute;
	}
}
