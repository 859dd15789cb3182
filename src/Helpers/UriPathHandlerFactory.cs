using Torritix.Asimov.FrameworkCore.RequestHandler;
using Torritix.Asimov.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Finds the <see cref="RalveZaUiProvider"/> method whose <see cref="UriPathInvokeAttribute"/> template matches a URI path.
    /// </summary>
    public class UriPathHandlerFactory
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(UriPathHandlerFactory));

        /// <summary>
        /// Gets the handler of a URI path, e.g. "/navigate/privacyTutorialToastInvoke".
        /// </summary>
        /// <param name="path">The URI path.</param>
        /// <returns>The handler, or null if no template matches the path.</returns>
        public UriPathHandler GetUriPathHandler(string path)
        {
            // GetMethods returns public methods in no guaranteed order, so if two templates match
            // the same path, which one wins is not defined.
            foreach (MethodInfo method in typeof(RalveZaUiProvider).GetMethods())
            {
                var attribute = method.GetCustomAttribute<UriPathInvokeAttribute>();
                if (attribute != null && UriPathHandler.Match(attribute.PathTemplate, path) != null)
                {
                    _Logger.Info($"{path} is handled by {method.Name}");
                    // Each handler gets its own new RalveZaUiProvider to call the method on.
                    return new UriPathHandler(new RalveZaUiProvider(), method, attribute.PathTemplate);
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Calls a method for the URI paths matching its template, passing the template's &lt;name&gt; segments as parameters.
    /// </summary>
    public class UriPathHandler
    {
        private readonly object _Target;
        private readonly MethodInfo _Method;
        private readonly string _PathTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="UriPathHandler"/> class.
        /// </summary>
        /// <param name="target">The object the method is called on.</param>
        /// <param name="method">The method to call.</param>
        /// <param name="pathTemplate">The path template, e.g. "/navigate/&lt;arg&gt;".</param>
        public UriPathHandler(object target, MethodInfo method, string pathTemplate)
        {
            _Target = target;
            _Method = method;
            _PathTemplate = pathTemplate;
        }

        /// <summary>
        /// Calls the method with the values the path gives its parameters.
        /// </summary>
        /// <param name="path">The URI path.</param>
        /// <returns>What the method returns.</returns>
        public object Handle(string path)
        {
            // Matching runs again here, so a handler used with a path its template rejects throws
            // instead of calling the method.
            var values = Match(_PathTemplate, path);
            if (values == null)
            {
                throw new ArgumentException($"{path} does not match {_PathTemplate}");
            }

            // Parameters are bound by name to the template's <name> segments. A parameter with no
            // segment gets null, and every value is a string, so the method's parameters must
            // accept both.
            return _Method.Invoke(_Target, _Method.GetParameters().Select(p => values.TryGetValue(p.Name, out var value) ? value : null).ToArray());
        }

        /// <summary>
        /// Matches a path against a template segment by segment.
        /// </summary>
        /// <returns>The values of the template's &lt;name&gt; segments, or null if the path does not match.</returns>
        internal static Dictionary<string, string> Match(string pathTemplate, string path)
        {
            // A leading "/" gives an empty first segment on both sides, and these compare equal.
            // "/navigate/<arg>" splits into "", "navigate" and "<arg>". A trailing slash on only
            // one side changes the count, so the path fails to match.
            string[] templateSegments = pathTemplate.Split('/');
            string[] pathSegments = (path ?? string.Empty).Split('/');
            if (templateSegments.Length != pathSegments.Length)
            {
                return null;
            }

            var values = new Dictionary<string, string>();
            for (int i = 0; i < templateSegments.Length; i++)
            {
                string segment = templateSegments[i];
                // A placeholder accepts any segment, even an empty one, and stores it unescaped:
                // "a%20b" becomes "a b". Literal segments compare ignoring case.
                if (segment.StartsWith("<") && segment.EndsWith(">"))
                {
                    // A name used twice in a template keeps its last value.
                    values[segment.Substring(1, segment.Length - 2)] = Uri.UnescapeDataString(pathSegments[i]);
                }
                else if (!string.Equals(segment, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            return values;
        }
    }
}
