// Stand-in for WinRT Windows.ApplicationModel.Package: an installed app package. The stand-in
// PackageManager finds none, so no Package is ever created here.
using Windows.Storage;

namespace Windows.ApplicationModel
{
    /// <summary>
    /// An installed app package.
    /// </summary>
    public sealed class Package
    {
        private Package(StorageFolder installedLocation)
        {
            InstalledLocation = installedLocation;
        }

        /// <summary>
        /// Gets the folder the package is installed in.
        /// </summary>
        public StorageFolder InstalledLocation { get; }
    }
}
