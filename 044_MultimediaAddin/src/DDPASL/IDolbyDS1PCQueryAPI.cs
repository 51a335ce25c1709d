/*
 * Declares the query part of the DS1 COM API: initialization, version and command-string queries,
 * change-notification registration, and getters. The getters cover profiles, enable state,
 * technology controls, patch values, graphic EQ data and visualization data. IDolbyDS1PCAPI
 * redeclares these same members at the start of its own declaration. This list and that prefix
 * must stay identical in order and signature, or calls through either interface reach the wrong
 * slot.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DDPASL
{
  /// <summary>
  /// Calls go only through the IUnknown vtable, and the CLR obtains this interface from a COM
  /// object by QueryInterface with this GUID.
  /// </summary>
  [ComImport]
  [Guid("A1A72405-7586-4A37-BC82-FA24F9CCB3DA")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDS1PCQueryAPI
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Initialize();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyDS1Version(out uint DS1Version_3, out uint DS1Version_2, out uint DS1Version_1, out uint DS1Version_0);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyDS1ApplicationVersion(out uint DS1Version_3, out uint DS1Version_2, out uint DS1Version_1, out uint DS1Version_0);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void RegisterChangeNotifications([In] [MarshalAs(UnmanagedType.Interface)] IDolbyDS1APICallback pIAPICallback);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void UnregisterChangeNotifications();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetActiveProfile(out int pProfileID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileDirtyState([In] int profileID, out int pDirtyState);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileEQDirtyState(out int pEQDirtyState);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetVisualizationSamplingPeriod(out uint pSamplingPeriod);

    /// <summary>
    /// The caller must allocate the gain and excitation buffers, 20 floats each by declaration, and
    /// they are filled in place.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetVisualizationData([In, Out, MarshalAs(UnmanagedType.LPArray,
                                  SizeConst = 20)] float[] pGain, [In, Out, MarshalAs(UnmanagedType.LPArray,
                                  SizeConst = 20)] float[] pExcitation);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyProfileEditorCommand([MarshalAs(UnmanagedType.LPWStr)] out string ppwDolbyProfileEditorCommand);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyProfileSelectorCommand([MarshalAs(UnmanagedType.LPWStr)] out string ppwDolbyProfileSelectorCommand);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyDemoAppCommand([MarshalAs(UnmanagedType.LPWStr)] out string ppwDolbyDemoAppCommand);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyEnable(out int pDolbyEnable);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetTechnologyControl([In] DS1APITechnology technology, out uint pControl);

    /// <summary>
    /// The struct is passed by reference both ways, so fields set before the call reach the native
    /// side and the filled values come back.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetSimplePatchValue([In, Out] ref DS1PatchValueUnion pGetPatchValue);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetGraphicEQData([In, Out] ref GraphicEQData pGraphicEQData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetGEQRangeMax(out uint dwGEQRangeMax);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetTechnologyMasterEnables(out uint pdwMasterEnables);

    /// <summary>
    /// Pass a six-element string array; the profile names come back as wide strings.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileTable([In, Out, MarshalAs(UnmanagedType.LPArray,
                           ArraySubType = UnmanagedType.LPWStr, SizeConst = 6)] string[] pwProfileNames);
  }
}
