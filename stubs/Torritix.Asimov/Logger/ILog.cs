// Stand-in for the maker's Torritix.Asimov logger (not available): the logging interface RalveZa.UI calls.
using System;

namespace Torritix.Asimov.Logger
{
    /// <summary>
    /// A named logger.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void Debug(string message, Exception exception);
        void Info(string message);
        void Info(string message, Exception exception);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}
