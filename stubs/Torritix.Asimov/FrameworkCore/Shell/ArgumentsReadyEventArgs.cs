// Stand-in for the maker's Torritix.Asimov.FrameworkCore (not available): the event data SingleInstance
// raises when the command-line arguments of an instance are ready.
using System;

namespace Torritix.Asimov.FrameworkCore.Shell
{
    /// <summary>
    /// Handles the arguments of an instance being ready.
    /// </summary>
    public delegate void ArgumentsReadyEventHandler(object sender, ArgumentsReadyEventArgs e);

    /// <summary>
    /// Arguments of an instance, ready to be handled.
    /// </summary>
    public class ArgumentsReadyEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="isFirstInstance">Whether the arguments are handled by the first instance.</param>
        /// <param name="arguments">The arguments.</param>
        public ArgumentsReadyEventArgs(bool isFirstInstance, string[] arguments)
        {
            Arguments = arguments;
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        public string[] Arguments { get; }

        /// <summary>
        /// Gets whether the startup is cancelled (no handler cancels it).
        /// </summary>
        public bool Cancel { get; }
    }
}
