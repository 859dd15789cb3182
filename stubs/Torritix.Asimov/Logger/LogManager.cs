// Stand-in for the maker's Torritix.Asimov logger (not available): hands out loggers named after a type.
using System;

namespace Torritix.Asimov.Logger
{
    /// <summary>
    /// Creates loggers.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Gets a logger named after the full name of <paramref name="type"/>.
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return new TraceLog(type.FullName);
        }
    }
}
