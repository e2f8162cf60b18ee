/*
 * Severity of a log entry, from least to most serious.
 */
namespace Mitevo.Common.Diagnostics
{
	public enum LogMessageType
	{
		Information,
		Warning,
		Error
	}
}
