// Stand-in for NotifySystemInUseLegacy.exe, the helper the hardware-scan engine (028 SystemInUseNotifier) starts in
// the user's session during a scan (the program itself is not in the code). Arguments: <scan mutex> <sign-out mutex>.
// It holds the sign-out mutex while the scan's owner holds the scan mutex; when the scan mutex is released (scan
// over) it releases the sign-out mutex and ends. If the user signs out first, the session ends this program and the
// sign-out mutex is abandoned, which tells the engine to cancel the scan. Where the scan mutex cannot be seen from
// here (Mono's named mutexes stay in their process), there is no scan to watch: it ends at once.
using System;
using System.Threading;

namespace NotifySystemInUseLegacy
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                return 1;
            }

            using (var signOut = new Mutex(true, args[1]))
            {
                if (Mutex.TryOpenExisting(args[0], out var scan))
                {
                    using (scan)
                    {
                        try
                        {
                            scan.WaitOne();
                        }
                        catch (AbandonedMutexException)
                        {
                        }
                    }
                }

                signOut.ReleaseMutex();
            }

            return 0;
        }
    }
}
