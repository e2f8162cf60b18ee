using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;

namespace SyteZa.Configuration
{
	/// <summary>
	/// Writes a nested settings dictionary as configuration/appSettings "add" elements.
	/// </summary>
	public class XmlSettingsWriter : IDisposable
	{
		private readonly XmlTextWriter m_writer;

		public XmlSettingsWriter(TextWriter stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			m_writer = new XmlTextWriter(stream);
		}

		public void Write(IDictionary<string, object> dictionary)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}
			m_writer.Formatting = Formatting.Indented;
			m_writer.Indentation = 2;
			m_writer.WriteStartElement("configuration");
			m_writer.WriteStartElement("appSettings");
			// Values that are dictionaries or lists become child "add" elements marked with a
			// "type" attribute, which XmlSettingsReader uses to rebuild them.
			WriteDictionary(m_writer, dictionary);
			m_writer.WriteEndElement();
			m_writer.WriteEndElement();
		}

		private static void WriteDictionary(XmlWriter writer, IDictionary<string, object> dictionary)
		{
			foreach (KeyValuePair<string, object> pair in dictionary)
			{
				writer.WriteStartElement("add");
				writer.WriteAttributeString("key", pair.Key);
				if (pair.Value is IDictionary<string, object>)
				{
					writer.WriteAttributeString("type", "Dictionary");
					WriteDictionary(writer, (IDictionary<string, object>)pair.Value);
				}
				else if (pair.Value is IList)
				{
					writer.WriteAttributeString("type", "List");
					WriteList(writer, (IList)pair.Value);
				}
				else
				{
					// Scalar values are stored through ToString, so they read back as strings; a
					// null value throws here.
					writer.WriteAttributeString("value", pair.Value.ToString());
				}
				writer.WriteEndElement();
			}
		}

		private static void WriteList(XmlWriter writer, IList list)
		{
			foreach (object value in list)
			{
				// List items have no "key" attribute; their order gives their position.
				writer.WriteStartElement("add");
				if (value is IDictionary<string, object>)
				{
					writer.WriteAttributeString("type", "Dictionary");
					WriteDictionary(writer, (IDictionary<string, object>)value);
				}
				else if (value is IList)
				{
					writer.WriteAttributeString("type", "List");
					WriteList(writer, (IList)value);
				}
				else
				{
					writer.WriteAttributeString("value", value.ToString());
				}
				writer.WriteEndElement();
			}
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		private void Close()
		{
			m_writer.Close();
		}
	}
}
