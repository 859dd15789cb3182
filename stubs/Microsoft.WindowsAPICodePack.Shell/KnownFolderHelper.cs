// Stand-in for the Windows API Code Pack known folders (the Windows shell's known folders). The Apps folder
// (FOLDERID_AppsFolder) is listed through the shell's automation object (Shell.Application, late-bound): each item's
// name, System.AppUserModel.ID and System.Link.TargetParsingPath. Where there is no shell (Mono), it has no items.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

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
            return new KnownFolder("Applications", ReadAppsFolder());
        }

        /// <summary>
        /// Lists the items of shell:AppsFolder through Shell.Application; none when the shell object cannot be created.
        /// </summary>
        private static List<ShellObject> ReadAppsFolder()
        {
            var result = new List<ShellObject>();
            object shell;
            try
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                shell = shellType == null ? null : Activator.CreateInstance(shellType);
            }
            catch (Exception ex) when (ex is NotImplementedException || ex is COMException)
            {
                shell = null;
            }
            if (shell == null)
            {
                return result;
            }
            object items = Invoke(Invoke(shell, "NameSpace", BindingFlags.InvokeMethod, "shell:AppsFolder"), "Items", BindingFlags.InvokeMethod);
            int count = (int)Invoke(items, "Count", BindingFlags.GetProperty);
            for (int i = 0; i < count; i++)
            {
                object item = Invoke(items, "Item", BindingFlags.InvokeMethod, i);
                var values = new Dictionary<string, object>();
                foreach (string canonicalName in new[] { "System.AppUserModel.ID", "System.Link.TargetParsingPath" })
                {
                    values[canonicalName] = Invoke(item, "ExtendedProperty", BindingFlags.InvokeMethod, canonicalName) as string;
                }
                result.Add(new ShellObject((string)Invoke(item, "Name", BindingFlags.GetProperty), values));
            }
            return result;
        }

        /// <summary>
        /// Calls member <paramref name="name"/> of a late-bound automation object.
        /// </summary>
        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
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
