// Stand-in for the Dolby HSA service client (DolbyHSASupport.DolbyHSAClient) with the members 044's DolbyHSAControl
// calls. It answers from DolbyDriverState when "Driver" is HSA; a change calls the registered callback
// (type 0 = Dolby on/off, type 1 = active profile) as the service does.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using DolbyStandIn;

namespace DolbyHSASupport
{
    public class DolbyHSAClient
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void Callback(int type, int value);

        private Callback _callback;
        private readonly ManualResetEvent _serviceStopped = new ManualResetEvent(false);

        /// <summary>0 when the HSA service answers, else the error of a missing service.</summary>
        public int Initialize()
        {
            return DolbyDriverState.IsInstalled("HSA") ? 0 : unchecked((int)0x80070424);
        }

        public void CallbackRegister(IntPtr callback)
        {
            _callback = (Callback)Marshal.GetDelegateForFunctionPointer(callback, typeof(Callback));
        }

        /// <summary>Blocks while the service runs; the stand-in service never stops.</summary>
        public long WaitForCallBack()
        {
            _serviceStopped.WaitOne();
            return 0;
        }

        public void GetVersionNumber(ref int major, ref int minor, ref int maintenance, ref int developer)
        {
            major = 3;
            minor = 20;
            maintenance = 0;
            developer = 0;
        }

        public bool GetDolbyEnabled() => DolbyDriverState.Enabled;

        public void SetDolbyEnabled(bool enabled)
        {
            DolbyDriverState.Enabled = enabled;
            _callback?.Invoke(0, enabled ? 1 : 0);
        }

        public int GetActiveProfile() => DolbyDriverState.Profile;

        public void SetActiveProfile(int profile)
        {
            DolbyDriverState.Profile = profile;
            _callback?.Invoke(1, profile);
        }

        public bool GetCSDEnabled() => DolbyDriverState.Get("CSD", 0) != 0;

        public void SetCSDEnabled(bool enabled) => DolbyDriverState.Set("CSD", enabled ? 1 : 0);

        public bool GetECourseSupported() => DolbyDriverState.Get("ECourse", 0) != 0;

        public bool GetSKU() => DolbyDriverState.Get("Dynamic", 1) != 0;
    }
}
