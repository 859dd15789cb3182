// Stand-in for the QueryString.NET library (Microsoft.QueryStringDotNET.QueryString): builds the toast
// arguments ("name=value" pairs joined with '&', names and values escaped) and parses them back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    /// <summary>
    /// An ordered list of name/value parameters, written as a query string.
    /// </summary>
    public class QueryString
    {
        private readonly List<KeyValuePair<string, string>> _Parameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Adds a parameter; a null <paramref name="value"/> writes the name alone.
        /// </summary>
        /// <returns>This query string.</returns>
        public QueryString Add(string name, string value)
        {
            _Parameters.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        /// <summary>
        /// Gets the value of the first parameter named <paramref name="name"/>, if there is one.
        /// </summary>
        public bool TryGetValue(string name, out string value)
        {
            foreach (var parameter in _Parameters)
            {
                if (parameter.Key == name)
                {
                    value = parameter.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Parses a query string written by <see cref="ToString"/> ("a=1&amp;b=2").
        /// </summary>
        public static QueryString Parse(string queryString)
        {
            var result = new QueryString();
            if (string.IsNullOrEmpty(queryString))
            {
                return result;
            }
            foreach (string pair in queryString.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int separator = pair.IndexOf('=');
                if (separator < 0)
                {
                    result.Add(Uri.UnescapeDataString(pair), null);
                }
                else
                {
                    result.Add(Uri.UnescapeDataString(pair.Substring(0, separator)), Uri.UnescapeDataString(pair.Substring(separator + 1)));
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the parameters as "name=value" pairs joined with '&amp;', names and values escaped.
        /// </summary>
        public override string ToString()
        {
            return string.Join("&", _Parameters.Select(p => p.Value == null
                ? Uri.EscapeDataString(p.Key)
                : Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
