// Stand-in for WinRT Windows.System.UserProfile.GlobalizationPreferences: the user's preferred languages,
// here the current UI culture of the process.
using System.Collections.Generic;
using System.Globalization;

namespace Windows.System.UserProfile
{
    /// <summary>
    /// The user's globalization preferences.
    /// </summary>
    public static class GlobalizationPreferences
    {
        /// <summary>
        /// Gets the user's preferred languages (BCP-47 tags), most preferred first.
        /// </summary>
        public static IReadOnlyList<string> Languages => new[] { CultureInfo.CurrentUICulture.Name };
    }
}
