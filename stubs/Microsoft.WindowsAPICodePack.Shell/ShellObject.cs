// Stand-in for the Windows API Code Pack shell objects (the Windows shell namespace): an item of the shell
// with its name and its property values, looked up by canonical property name.
using System;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// An item of the shell namespace.
    /// </summary>
    public class ShellObject : IDisposable
    {
        /// <summary>
        /// Creates an item with a display name and property values keyed by canonical name (e.g. "System.AppUserModel.ID").
        /// </summary>
        internal ShellObject(string name, IDictionary<string, object> propertyValues)
        {
            Name = name;
            // Unlike the Code Pack, values come only from this dictionary, and Dispose releases
            // nothing.
            Properties = new ShellProperties(propertyValues);
        }

        /// <summary>
        /// Gets the display name of the item.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the properties of the item.
        /// </summary>
        public ShellProperties Properties { get; }

        /// <summary>
        /// Releases the item.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
