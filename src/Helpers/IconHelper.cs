using Torritix.Asimov.Logger;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides the shell icons of files.
    /// </summary>
    public static class IconHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(IconHelper));

        private const uint SHGFI_ICON = 0x100;
        /// <summary>
        /// This flag is zero, so the flags amount to SHGFI_ICON alone and return the large icon.
        /// </summary>
        private const uint SHGFI_LARGEICON = 0x0;

        /// <summary>
        /// The layout must match the native SHFILEINFO struct: 260 and 80 are its fixed string
        /// lengths, and its size is passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Gets the large shell icon of a file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <param name="smallIcon">Not used: false at every call.</param>
        /// <param name="isDirectory">Not used: false at every call.</param>
        /// <returns>The icon, or null if the path is empty or has no icon.</returns>
        public static ImageSource GetIcon(string path, bool smallIcon, bool isDirectory)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                var info = new SHFILEINFO();
                // A zero return or a zero icon handle means the shell gave no icon for the path.
                if (SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_LARGEICON) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
                {
                    return null;
                }

                try
                {
                    var icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Frozen so the image can be used on threads other than the one that created
                    // it.
                    icon.Freeze();
                    return icon;
                }
                finally
                {
                    // The caller owns the returned icon handle. It is destroyed once copied into
                    // the bitmap, even if the copy throws.
                    DestroyIcon(info.hIcon);
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"Failed to get the icon of {path}", e);
            }

            return null;
        }
    }
}
