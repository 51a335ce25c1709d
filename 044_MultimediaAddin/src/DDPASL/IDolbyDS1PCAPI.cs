/*
 * Declares the read-write COM interface to the DS1 audio API, which is called through the IUnknown
 * vtable rather than IDispatch. It extends IDolbyDS1PCQueryAPI and first repeats all of that
 * interface's methods in the same order, because a COM-imported interface's vtable is built only
 * from its own declared members. The setters, profile reverts and demo-mode calls come after them.
 * DS1PatchValueUnion and GraphicEQData cross by reference, and strings and arrays use the
 * marshalling given on each parameter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DDPASL
{
  /// <summary>
  /// The GUID must match the native interface identifier, because QueryInterface for this type asks
  /// for exactly this IID. Method order fixes the vtable slots, so inserting, removing or
  /// reordering a member shifts every later call onto the wrong native function.
  /// </summary>
  [ComImport]
  [Guid("9373A23A-F4FB-4DBB-98C8-B59CA87F7FED")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDS1PCAPI : IDolbyDS1PCQueryAPI
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Initialize();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyDS1Version(out uint DS1Version_3, out uint DS1Version_2, out uint DS1Version_1, out uint DS1Version_0);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetDolbyDS1ApplicationVersion(out uint DS1Version_3, out uint DS1Version_2, out uint DS1Version_1, out uint DS1Version_0);

    /// <summary>
    /// The callback is marshalled as a COM interface pointer. UnregisterChangeNotifications takes
    /// no argument, so it does not say which registration to drop.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void RegisterChangeNotifications([In] [MarshalAs(UnmanagedType.Interface)] IDolbyDS1APICallback pIAPICallback);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void UnregisterChangeNotifications();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetActiveProfile(out int pProfileID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileDirtyState([In]int profileID, out int pDirtyState);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileEQDirtyState(out int pEQDirtyState);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetVisualizationSamplingPeriod(out uint pSamplingPeriod);

    /// <summary>
    /// Both buffers are allocated by the caller and passed in and out; give each at least the
    /// declared 20 floats for the native side to fill.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetVisualizationData([In, Out, MarshalAs(UnmanagedType.LPArray,
                                  SizeConst = 20)] float[] pGain, [In, Out, MarshalAs(UnmanagedType.LPArray,
                                  SizeConst = 20)] float[] pExcitation);

    /// <summary>
    /// The marshaller converts the returned wide-string pointer to a managed string and frees the
    /// native buffer with CoTaskMemFree.
    /// </summary>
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

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetSimplePatchValue([In, Out] ref DS1PatchValueUnion pGetPatchValue);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetGraphicEQData([In, Out] ref GraphicEQData pGraphicEQData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetGEQRangeMax(out uint dwGEQRangeMax);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetTechnologyMasterEnables(out uint pdwMasterEnables);

    /// <summary>
    /// The caller supplies a six-slot array, and each slot travels as a wide-string pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetProfileTable([In, Out, MarshalAs(UnmanagedType.LPArray,
                           ArraySubType = UnmanagedType.LPWStr, SizeConst = 6)] string[] pwProfileNames);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetActiveProfile([In] int profileID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void RevertActiveProfile();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void RevertGEQForActiveProfile();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetDemoProfileAndEnable([In] int demoProfileID, [In] int demoDolbyEnable);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void RevertFromDemoMode();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ForceRevertFromDemoMode();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetVisualizationSamplingPeriod([In] uint samplingPeriod);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetDolbyEnable([In] int DolbyEnable);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ToggleDolbyEnable(out int pDolbyEnable);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetTechnologyControl([In] DS1APITechnology technology, [In] uint control);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetSimplePatchValue([In] ref DS1PatchValueUnion pSetPatchValue);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetGraphicEQData([In] ref GraphicEQData pGraphicEQData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetGEQRangeMax([In] uint dwGEQRangeMax);

    /// <summary>
    /// Callers that omit setAsDefaultName pass 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetCustomProfileName([In] int customProfileID, [In] [MarshalAs(UnmanagedType.LPWStr)] string pwCustomProfileName, [In] int setAsDefaultName = 0);
  }
}
