using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
  /// <summary>
  ///   Window Event Callback delegate type.
  /// </summary>
  /// <param name="pid">process id</param>
  /// <param name="processName">Process name</param>
  /// <param name="packageName">PackageFamilyName</param>
  public delegate void WinEventCallbackDelegate(int pid, [MarshalAs(UnmanagedType.LPWStr)] string processName,
                                                [MarshalAs(UnmanagedType.LPWStr)] string packageName);
}
