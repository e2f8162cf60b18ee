using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;

namespace SyteZa.Configuration
{
	/// <summary>
	/// Reads the format produced by XmlSettingsWriter into a caller-supplied dictionary. Scalar
	/// values come back as strings.
	/// </summary>
	public class XmlSettingsReader : IDisposable
	{
		private readonly XmlTextReader m_reader;

		public XmlSettingsReader(TextReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			m_reader = new XmlTextReader(reader);
			m_reader.WhitespaceHandling = WhitespaceHandling.Significant;
			// A null resolver stops external entities or DTDs from being fetched while parsing.
			m_reader.XmlResolver = null;
		}

		public void Read(IDictionary<string, object> dictionary)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}
			ReadCollection(m_reader, dictionary);
		}

		private static void ReadCollection(XmlReader reader, object collection)
		{
			IDictionary<string, object> dictionary = (collection as IDictionary<string, object>);
			IList list = (collection as IList);
			if ((dictionary == null) && (list == null))
			{
				throw new ArgumentException("Invalid collection type. Must be IDictionary or IList");
			}

			// Reading stops at the first end element, which is how a nested call returns at the
			// close of its parent "add".
			while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement))
			{
				if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "add"))
				{
					object value = null;
					string type = reader.GetAttribute("type");
					string key = reader.GetAttribute("key");

					if (type != null)
					{
						switch (type)
						{
							case "Dictionary":
								value = new Dictionary<string, object>();
								// An empty element has no end tag, so recursing into it would
								// consume the parent's closing tag.
								if (!reader.IsEmptyElement)
								{
									ReadCollection(reader, value);
								}
								break;
							case "List":
								value = new List<object>();
								if (!reader.IsEmptyElement)
								{
									ReadCollection(reader, value);
								}
								break;
						}
					}
					else
					{
						// An unknown "type" value leaves the entry null, and the same happens when
						// "value" is missing.
						value = reader.GetAttribute("value");
					}
					if (dictionary != null)
					{
						if (key == null)
						{
							throw new XmlException("'key' attribute not found");
						}
						// A duplicate key overwrites the earlier entry.
						dictionary[key] = value;
					}
					else
					{
						list.Add(value);
					}
				}
			}
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		private void Close()
		{
			m_reader.Close();
		}
	}
}
