namespace Mitevo.Common.Diagnostics
{
	/// <summary>
	/// A log sink registered with ApplicationLog. Priority 0 is high, 1 normal, 2 debug.
	/// </summary>
	public interface ILog
	{
		void AppendLog(LogMessageType type, int priority, string message, string details);
	}
}
