using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mitevo.Common.Diagnostics;

namespace SyteZa.Configuration
{
	/// <summary>
	/// The program's settings as texts in the invariant culture, kept in an XML file written by
	/// XmlSettingsWriter. A key with no saved value gives its default, given as {key, text} rows.
	/// Each SetValue writes the file.
	/// </summary>
	public class SettingsManager
	{
		private readonly string m_fileName;
		private readonly Dictionary<string, string> m_defaults = new Dictionary<string, string>();
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public SettingsManager(string fileName, string[,] defaults)
		{
			m_fileName = fileName;
			for (int i = 0; i < defaults.GetLength(0); i++)
			{
				m_defaults[defaults[i, 0]] = defaults[i, 1];
			}
			try
			{
				if (File.Exists(fileName))
				{
					using (var reader = new XmlSettingsReader(new StreamReader(fileName)))
					{
						reader.Read(m_values);
					}
				}
			}
			catch (Exception ex)
			{
				ApplicationLog.LogException(ex);
			}
		}

		public string GetString(string key)
		{
			lock (m_values)
			{
				object value;
				string text;
				if (m_values.TryGetValue(key, out value) && value is string) return (string)value;
				return m_defaults.TryGetValue(key, out text) ? text : null;
			}
		}

		public int GetInt(string key)
		{
			return int.Parse(GetString(key), CultureInfo.InvariantCulture);
		}

		public bool GetBool(string key)
		{
			return bool.Parse(GetString(key));
		}

		public double GetDouble(string key)
		{
			return double.Parse(GetString(key), CultureInfo.InvariantCulture);
		}

		public void SetValue(string key, object value)
		{
			lock (m_values)
			{
				m_values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
				Save();
			}
		}

		public void Save()
		{
			lock (m_values)
			{
				try
				{
					var directory = Path.GetDirectoryName(Path.GetFullPath(m_fileName));
					Directory.CreateDirectory(directory);
					using (var writer = new XmlSettingsWriter(new StreamWriter(m_fileName)))
					{
						writer.Write(m_values);
					}
				}
				catch (Exception ex)
				{
					ApplicationLog.LogException(ex);
				}
			}
		}
	}
}
