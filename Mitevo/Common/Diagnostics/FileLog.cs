using System;
using System.Globalization;
using System.IO;

namespace Mitevo.Common.Diagnostics
{
	/// <summary>
	/// Appends one line per message to a file per day (yyyyMMdd.log) in the given folder. A device
	/// folder such as "\ResidentFlash\MitevoAppLogs" is taken below the program's folder where the
	/// system has no such root. Failures are swallowed: logging never breaks the caller.
	/// </summary>
	public class FileLog : ILog
	{
		private readonly object m_lock = new object();
		private readonly string m_directory;

		public FileLog(string directory)
		{
			m_directory = directory.Replace('\\', Path.DirectorySeparatorChar);
			if (Path.DirectorySeparatorChar != '\\' && directory.StartsWith("\\"))
			{
				m_directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_directory.TrimStart(Path.DirectorySeparatorChar));
			}
		}

		public void AppendLog(LogMessageType type, int priority, string message, string details)
		{
			try
			{
				var now = DateTime.Now;
				var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", now, type, priority, message);
				if (!string.IsNullOrEmpty(details)) line += "\t" + details;
				lock (m_lock)
				{
					Directory.CreateDirectory(m_directory);
					File.AppendAllText(Path.Combine(m_directory, now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log"), line + Environment.NewLine);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
