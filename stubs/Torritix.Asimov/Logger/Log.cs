// Stand-in for the maker's Torritix.Asimov logger (not available): sets up the log file
// (%LOCALAPPDATA%\RalveZa\Logs\RalveZa.UI.log) that receives every logged line.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Torritix.Asimov.Logger
{
    /// <summary>
    /// Logger configuration.
    /// </summary>
    public static class Log
    {
        private static readonly object _Sync = new object();
        private static TraceListener _FileListener;

        private static readonly string _FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalveZa", "Logs", "RalveZa.UI.log");

        /// <summary>
        /// Sends the logged lines (and anything else written to Trace) to the log file, appending to it.
        /// </summary>
        public static void Configure()
        {
            lock (_Sync)
            {
                if (_FileListener != null)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_FilePath));
                var stream = new FileStream(_FilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                _FileListener = new TextWriterTraceListener(new StreamWriter(stream, new UTF8Encoding(false)), "RalveZaLogFile");
                Trace.Listeners.Add(_FileListener);
                Trace.AutoFlush = true;
            }
        }
    }
}
