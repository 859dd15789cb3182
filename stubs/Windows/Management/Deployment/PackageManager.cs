// Stand-in for WinRT Windows.Management.Deployment.PackageManager (the OS package deployment): this host has no
// app packages, so a lookup finds none, as on a machine without them.
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel;

namespace Windows.Management.Deployment
{
    /// <summary>
    /// Looks up the app packages installed on the machine.
    /// </summary>
    public sealed class PackageManager
    {
        /// <summary>
        /// Finds the packages of family <paramref name="packageFamilyName"/> installed for the user <paramref name="userSecurityId"/>.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return Enumerable.Empty<Package>();
        }
    }
}
