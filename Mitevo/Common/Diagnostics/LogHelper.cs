namespace Mitevo.Common.Diagnostics
{
    public static class LogHelper
    {
        public static void AppendLog(this ILog log, LogMessageType type, int priority, string format, params object[] parameters)
        {
            // Without parameters the format is used as is, so braces in a plain message are not
            // parsed as placeholders.
            var message = parameters == null || parameters.Length == 0 ? format : string.Format(format, parameters);
            log.AppendLog(type, priority, message, string.Empty);
        }

        public static void LogException(this ILog log, int priority, System.Exception ex)
        {
            // The short message is the log text and the full exception string, with stack trace,
            // is the detail.
            log.AppendLog(LogMessageType.Error, priority, ex.Message, ex.ToString());
        }
    }
}
