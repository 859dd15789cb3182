// Stand-in for the maker's Torritix.Asimov.FrameworkCore (not available): marks a method that handles
// a URI path matching a template such as "/navigate/<arg>" (<name> stands for the method parameter "name").
using System;

namespace Torritix.Asimov.FrameworkCore.RequestHandler
{
    /// <summary>
    /// Marks a method invoked for the URI paths matching <see cref="PathTemplate"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UriPathInvokeAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="pathTemplate">The path template, e.g. "/navigate/&lt;arg&gt;".</param>
        public UriPathInvokeAttribute(string pathTemplate)
        {
            PathTemplate = pathTemplate;
        }

        /// <summary>
        /// Gets the path template; a segment written &lt;name&gt; takes the value of the parameter "name".
        /// </summary>
        public string PathTemplate { get; }
    }
}
