// Stand-in for WinRT Windows.System.Launcher: opens a URI with the default handler of the OS (Process.Start, shell execute).
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Windows.System
{
    /// <summary>
    /// Starts the default app for a URI.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// Opens <paramref name="uri"/> with its default handler; the result tells whether it was launched.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            return Task.Run(() =>
            {
                try
                {
                    Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                    return true;
                }
                catch (Win32Exception)
                {
                    return false;
                }
            });
        }
    }
}
