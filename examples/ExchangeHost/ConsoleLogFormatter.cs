using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace ExchangeHost
{
    /// <summary>
    /// One indented line a log entry: "log [category] severity: message".
    /// </summary>
    public sealed class ConsoleLogFormatter : ILogFormatter
    {
        public string Format(LogEntry log)
        {
            return "  log [" + string.Join(", ", log.Categories) + "] " + log.Severity + ": " + log.Message;
        }
    }
}
