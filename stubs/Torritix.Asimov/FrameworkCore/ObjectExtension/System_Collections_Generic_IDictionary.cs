// Stand-in for the maker's Torritix.Asimov.FrameworkCore (not available): the IDictionary helper ShellViewModel calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torritix.Asimov.FrameworkCore.ObjectExtension
{
    /// <summary>
    /// Helpers for <see cref="IDictionary{TKey, TValue}"/>.
    /// </summary>
    public static class System_Collections_Generic_IDictionary
    {
        /// <summary>
        /// Returns a read-only view of <paramref name="dictionary"/>.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }
    }
}
