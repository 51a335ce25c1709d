/*
 * Binds three native battery functions to a BatteryInfo.dll in the directory given by
 * DolbyRuntimeDefs.AssemblyDir, checks that file's signature trust, and holds the registry names,
 * task names, toast identifier and rate values used by battery toast code. MethodTemplate supplies
 * only the P/Invoke signatures. BatteryInfo passes each signature, with the full path, to
 * RuntimeFullPathDllImport and keeps the returned delegate in a static field. All binding
 * therefore happens once, during BatteryInfo's static initialization. IsValidate is separate from
 * that binding and does not call into the native file.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.Battery
{
    // Capacity assessment
    internal class MethodTemplate
    {
        [DllImport("JustTemplate.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetBatteryCapacityRate(ref int count, ref int rate1, ref int rate2);

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr AllocateThinkBatteryFirstUsedDate();

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeThinkBatteryFirstUsedDate(IntPtr pStr);
    }

    internal class BatteryInfo
    {
        /// <summary>
        /// This field must stay declared above the delegate fields. Static initializers run in
        /// textual order, so moving it below them would pass a null path to CreatePInvokeMethod.
        /// </summary>
        static string batteryInfoPath = BatteryInfoPath();

        public delegate bool GetBatteryCapacityRateDelegate(ref int count, ref int rate1, ref int rate2);

        public static GetBatteryCapacityRateDelegate GetBatteryCapacityRate = RuntimeFullPathDllImport<GetBatteryCapacityRateDelegate>.CreatePInvokeMethod(batteryInfoPath, new GetBatteryCapacityRateDelegate(MethodTemplate.GetBatteryCapacityRate));

        // Parts status
        public delegate IntPtr AllocateThinkBatteryFirstUsedDateDelegate();
        public delegate void FreeThinkBatteryFirstUsedDateDelegate(IntPtr pStr);

        public static AllocateThinkBatteryFirstUsedDateDelegate AllocateThinkBatteryFirstUsedDate = RuntimeFullPathDllImport<AllocateThinkBatteryFirstUsedDateDelegate>.CreatePInvokeMethod(batteryInfoPath, new AllocateThinkBatteryFirstUsedDateDelegate(MethodTemplate.AllocateThinkBatteryFirstUsedDate));
        /// <summary>
        /// The free delegate takes an IntPtr of the same type the allocate delegate returns. Both
        /// delegates are bound to the same file path.
        /// </summary>
        public static FreeThinkBatteryFirstUsedDateDelegate FreeThinkBatteryFirstUsedDate = RuntimeFullPathDllImport<FreeThinkBatteryFirstUsedDateDelegate>.CreatePInvokeMethod(batteryInfoPath, new FreeThinkBatteryFirstUsedDateDelegate(MethodTemplate.FreeThinkBatteryFirstUsedDate));

        static string BatteryInfoPath()
        {
            // The path is built by plain concatenation. For example, an AssemblyDir of C:\X gives
            // C:\X\BatteryInfo.dll, while an AssemblyDir of C:\X\ would give a doubled backslash.
            return MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyRuntimeDefs.AssemblyDir + @"\" + @"BatteryInfo.dll";
        }

        public static bool IsValidate()
        {
            // Returns true only for T_Trusted. Every other status is logged together with the path
            // and yields false.
            Evritra.CertificateValidation.TrustStatus ts = Evritra.CertificateValidation.FileValidator.GetTrustStatus(batteryInfoPath);
            if (ts != Evritra.CertificateValidation.TrustStatus.T_Trusted)
            {
                LogUtil.Logger.Info(string.Format("*** {0} is not valid ： {1} !***", batteryInfoPath, ts));
                return false;
            }
            return true;
        }
    }

    public static class BatteryToastDef
    {
        public const string regBatteryKey = @"SOFTWARE\Evritra\VantageService\AddinData\MultimediaAddin\Battery";
        public const string regMetricsAdd = @"MetricsAdd";
        public const string regToastSumItem = @"ToastSum";
        public const string regRateItem = @"Rate";
        public const string regMtmItem = @"Mtm";
        public const string regSerialNumberItem = @"SerialNumber";

        public const string salesTaskNameOld = @"EvritraBatteryPartSalesToastMonthlySchedule";
        public const string salesTaskName = @"EvritraBatteryPartSalesMonthlyToast";
        public const string salesToastID = @"D2CB22C9-EA21-4555-B22E-6589DAE5BED9";

        /// <summary>
        /// Because of the null-conditional access, a null executing assembly gives a null Location,
        /// and Path.GetDirectoryName then returns null rather than throwing.
        /// </summary>
        public static readonly string AssemblyDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()?.Location);

        public const int RATE90 = 90;
        public const int RATE80 = 80;
        public const int RATE70 = 70;
    }
}
