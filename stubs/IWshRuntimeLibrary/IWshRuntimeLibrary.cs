// Stand-in for the Windows Script Host interop assembly (Interop.IWshRuntimeLibrary, a COM reference to
// wshom.ocx, not served): only the shortcut members 026 reads, declared against the real COM object.
// Windows only.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The part of the Windows Script Host object model (wshom.ocx) that resolves shortcuts:
    /// WScript.Shell's CreateShortcut and a shortcut's target and arguments, late-bound through
    /// IDispatch.
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([MarshalAs(UnmanagedType.BStr)] string pathLink);
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass
    {
    }

    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1000)]
        string Arguments { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1005)]
        string TargetPath { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
