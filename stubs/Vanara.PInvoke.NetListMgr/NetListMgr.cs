// Stand-in for the Vanara.PInvoke.NetListMgr package (not served): the Windows Network List Manager COM class and
// its interface up to the member 013's connectivity check reads (IsConnectedToInternet). Creating it needs the
// Windows COM class; elsewhere the creation fails and the caller's error path runs.
using System;
using System.Runtime.InteropServices;

namespace Vanara.PInvoke
{
    public static class NetListMgr
    {
        [ComImport]
        [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        public interface INetworkListManager
        {
            // The vtable order of the Windows interface; only IsConnectedToInternet is used.
            [return: MarshalAs(UnmanagedType.Interface)]
            object GetNetworks(int flags);

            [return: MarshalAs(UnmanagedType.Interface)]
            object GetNetwork(Guid networkId);

            [return: MarshalAs(UnmanagedType.Interface)]
            object GetNetworkConnections();

            [return: MarshalAs(UnmanagedType.Interface)]
            object GetNetworkConnection(Guid networkConnectionId);

            bool IsConnectedToInternet { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

            bool IsConnected { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
        }

        [ComImport]
        [Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")]
        [ClassInterface(ClassInterfaceType.None)]
        public class NetworkListManager
        {
        }
    }
}
