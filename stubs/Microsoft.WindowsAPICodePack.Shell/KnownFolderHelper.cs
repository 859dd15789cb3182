// Stand-in for the Windows API Code Pack known folders (the Windows shell's known folders). The shell is a host
// not present here: the Apps folder (FOLDERID_AppsFolder) is a virtual folder with no items.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// A known folder of the shell: enumerates its items.
    /// </summary>
    public interface IKnownFolder : IEnumerable<ShellObject>, IDisposable
    {
    }

    /// <summary>
    /// Opens known folders.
    /// </summary>
    public static class KnownFolderHelper
    {
        private static readonly Guid _AppsFolderId = new Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}");

        /// <summary>
        /// Opens the known folder <paramref name="knownFolderId"/>.
        /// </summary>
        public static IKnownFolder FromKnownFolderId(Guid knownFolderId)
        {
            if (knownFolderId != _AppsFolderId)
            {
                throw new ArgumentException($"{knownFolderId:B}: only the Apps folder is available in this stand-in of the shell.", nameof(knownFolderId));
            }
            return new KnownFolder("Applications", Enumerable.Empty<ShellObject>());
        }

        /// <summary>
        /// A known folder: a shell item holding items.
        /// </summary>
        private sealed class KnownFolder : ShellObject, IKnownFolder
        {
            private readonly IEnumerable<ShellObject> _Items;

            public KnownFolder(string name, IEnumerable<ShellObject> items)
                : base(name, new Dictionary<string, object>())
            {
                _Items = items;
            }

            public IEnumerator<ShellObject> GetEnumerator() => _Items.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
