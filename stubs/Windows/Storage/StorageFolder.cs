// Stand-in for WinRT Windows.Storage.StorageFolder: the folder a package is installed in (Package.InstalledLocation).
namespace Windows.Storage
{
    /// <summary>
    /// A folder of the file system.
    /// </summary>
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Gets the full path of the folder.
        /// </summary>
        public string Path { get; }
    }
}
