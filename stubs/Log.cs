// Stand-in for the maker's Gartetix.GartetixX.Log: standard error before Init, a log file in the logging
// path after it.
namespace Gartetix.GartetixX.Log
{
    public enum ErrorLogLevel
    {
        INFO,
        WARNING,
        ERROR
    }

    public class ErrorLogger
    {
        public static ErrorLogger StaticLogger { get; } = new ErrorLogger();

        string? _logFile;
        ErrorLogLevel _logLevel;

        /// <summary>
        /// Creates the logging folder and picks the file; from then on lines below logLevel are left out.
        /// </summary>
        public void Init(string loggingPath, int userID, ErrorLogLevel logLevel)
        {
            Directory.CreateDirectory(loggingPath);
            _logFile = Path.Combine(loggingPath, "JobStarter_" + userID + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            _logLevel = logLevel;
        }

        public void Log(ErrorLogLevel logLevel, object source, string logMessage, Exception? exception = null)
        {
            string _line = logLevel + " " + source + ": " + logMessage + (exception == null ? string.Empty : " " + exception);
            if (_logFile == null)
            {
                Console.Error.WriteLine(_line);
            }
            else if (logLevel >= _logLevel)
            {
                File.AppendAllText(_logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + _line + Environment.NewLine);
            }
        }
    }
}
