using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>The Windows Script Host shell object (WScript.Shell); <c>new WshShell()</c> creates <see cref="WshShellClass"/>.</summary>
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), CoClass(typeof(WshShellClass))]
    public interface WshShell : IWshShell
    {
    }

    /// <summary>The WScript.Shell COM class.</summary>
    [ComImport, Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"), ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass
    {
    }
}
