// Stand-in for the Vanara.PInvoke.User32 package (not served): user32.dll is a Windows DLL and no window
// manager is here. Only the members the parts call; HWND and MSG come from the served Vanara.PInvoke.Shared.
using System.Threading;

namespace Vanara.PInvoke
{
    public static partial class User32
    {
        /// <summary>
        /// Waits for a message of the calling thread's queue. No window or thread message is ever posted here,
        /// so it waits as a message loop with nothing to dispatch does: until the process ends.
        /// </summary>
        public static bool GetMessage(out MSG lpMsg, HWND hWnd = default, uint wMsgFilterMin = 0, uint wMsgFilterMax = 0)
        {
            Thread.Sleep(Timeout.Infinite);
            lpMsg = default;
            return false;
        }
    }
}
