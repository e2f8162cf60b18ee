using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// An object as a list of BinaryFields, one per public instance property that has a getter
	/// and a setter of any access and no IgnoreSerialization attribute. Packed as a 16-bit field
	/// count and then each field's bytes behind a 32-bit length.
	/// </summary>
	public class BinaryObject
	{
		private static readonly Dictionary<Type, PropertyInfo[]> m_properties = new Dictionary<Type, PropertyInfo[]>();
		private readonly List<BinaryField> m_fields = new List<BinaryField>();

		public BinaryField[] Fields { get { return m_fields.ToArray(); } }

		public BinaryObject(object value)
		{
			foreach (var property in GetProperties(value.GetType()))
			{
				m_fields.Add(new BinaryField(property.Name, property.GetValue(value, null)));
			}
		}

		public BinaryObject(byte[] binary)
		{
			var reader = new BinaryReader(new MemoryStream(binary));
			var count = reader.ReadInt16();
			for (int i = 0; i < count; i++)
			{
				m_fields.Add(new BinaryField(reader.ReadBytes(reader.ReadInt32())));
			}
		}

		public byte[] GetBinary()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			writer.Write((short)m_fields.Count);
			foreach (var field in m_fields)
			{
				var binary = field.GetBinary();
				writer.Write(binary.Length);
				writer.Write(binary);
			}
			writer.Flush();
			return stream.ToArray();
		}

		public BinaryField GetField(string name)
		{
			return m_fields.FirstOrDefault(field => field.Name == name);
		}

		internal static PropertyInfo[] GetProperties(Type type)
		{
			lock (m_properties)
			{
				PropertyInfo[] properties;
				if (!m_properties.TryGetValue(type, out properties))
				{
					properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
						.Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0
							&& !p.IsDefined(typeof(IgnoreSerializationAttribute), true)).ToArray();
					m_properties[type] = properties;
				}
				return properties;
			}
		}

		public override string ToString()
		{
			return string.Format("BinaryObject, CountFields: {0}", m_fields.Count);
		}
	}
}
