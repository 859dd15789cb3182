// Stand-in for the maker's Torritix.Asimov logger (not available): writes each line to Trace,
// which Log.Configure() joins to the log file.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Torritix.Asimov.Logger
{
    internal sealed class TraceLog : ILog
    {
        private readonly string _Name;

        public TraceLog(string name)
        {
            _Name = name;
        }

        public void Debug(string message) => Write("DEBUG", message, null);
        public void Debug(string message, Exception exception) => Write("DEBUG", message, exception);
        public void Info(string message) => Write("INFO", message, null);
        public void Info(string message, Exception exception) => Write("INFO", message, exception);
        public void Warn(string message) => Write("WARN", message, null);
        public void Warn(string message, Exception exception) => Write("WARN", message, exception);
        public void Error(string message) => Write("ERROR", message, null);
        public void Error(string message, Exception exception) => Write("ERROR", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2,-5} {3} - {4}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, _Name, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }
            Trace.WriteLine(line);
        }
    }
}
