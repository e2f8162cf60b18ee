/*
 * Supplies the base formatter with each type's serializable fields as IDataElement objects. The
 * list is built by reflection the first time a type is seen, then cached under a lock. Name
 * lookups search that cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyteZa.ClientServer.Formatting;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Formats objects by their instance fields, public and non-public, of the type and all its
	/// base types, leaving out [NonSerialized] fields. Unknown field names in the text are logged
	/// and skipped (safe mode).
	/// </summary>
	public class FieldsFormatter : CustomObjectFormatter
	{
		private readonly Dictionary<Type, IDataElement[]> m_elements = new Dictionary<Type, IDataElement[]>();

		public FieldsFormatter() : base(true)
		{
		}

		protected override IDataElement[] GetDataElements(Type type)
		{
			lock (m_elements)
			{
				IDataElement[] elements;
				if (!m_elements.TryGetValue(type, out elements))
				{
					var list = new List<IDataElement>();
					// Walks from the type down through its base classes, stopping before object,
					// so derived fields come before base fields.
					for (var current = type; current != null && current != typeof(object); current = current.BaseType)
					{
						// DeclaredOnly on each level is what brings in private base fields, which
						// a single GetFields on the derived type would miss.
						foreach (var field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (!field.IsNotSerialized) list.Add(new FieldDataElement(field));
						}
					}
					elements = list.ToArray();
					m_elements[type] = elements;
				}
				return elements;
			}
		}

		protected override IDataElement GetDataElement(Type type, string elementName)
		{
			// When a derived and a base class both declare a field with the same name, the derived
			// one is found first.
			return GetDataElements(type).FirstOrDefault(element => element.Name == elementName);
		}

		class FieldDataElement : IDataElement
		{
			private readonly FieldInfo m_field;

			public FieldDataElement(FieldInfo field)
			{
				m_field = field;
			}

			public string Name { get { return m_field.Name; } }

			public Type Type { get { return m_field.FieldType; } }

			public object GetValue(object instance)
			{
				return m_field.GetValue(instance);
			}

			public void SetValue(object instance, object value)
			{
				m_field.SetValue(instance, value);
			}

			public IEnumerable<T> GetCustomAttributes<T>() where T : Attribute
			{
				return m_field.GetCustomAttributes(typeof(T), true).Cast<T>();
			}
		}
	}
}
