using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>Provides access to standard Windows shortcut (.lnk) files. <see href="https://technet.microsoft.com/library/d2462c72-cd3a-49b5-889f-ca0f87d5ff60(v=vs.85).aspx">Read more on technet...</see></summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell
    {
        /// <summary>Shortcut object</summary>
        /// <param name="PathLink">Fully qualified path to the shortcut file; if the file extension is omitted. </param>
        /// <returns>shortcut object creation reference</returns>
        /// <remarks>member ID 1002</remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In][MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    /// <summary>Provides access to the properties of a Windows shortcut file. Shortcut files are standard objects that contain the information used to access a shortcut. You can execute a shortcut, retrieve its properties, add a new shortcut, modify existing properties, and specify a number of key combinations that can be used to run the underlying shortcut. <see href="https://technet.microsoft.com/library/2a5f6bd7-d52c-4d12-b9a4-8e1a4f1cf1ac(v=vs.85).aspx">Read more on technet...</see></summary>
    [ComImport]
    [TypeIdentifier]
    [DefaultMember("FullName")]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        /// <summary>Gets a fully qualified (that is, complete with drive letter, colon, and folder names) name for the source of the shortcut file. <see href="https://technet.microsoft.com/library/cce80ab9-0a46-458d-8764-740dbc772c29(v=vs.85).aspx">Read more on technet...</see></summary>
        /// <remarks>member ID 0</remarks>
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)][DispId(0)] get; }

        /// <summary>Gets or sets the full path and file name of the shortcut for the object. <see href="https://technet.microsoft.com/library/635184/(v=vs.85).aspx">Read more on technet...</see></summary>
        /// <returns>The full path and file name of the shortcut.</returns>
        /// <remarks>member ID 1005</remarks>
        [DispId(1005)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)][DispId(1005)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1005)] [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }
    }
}
