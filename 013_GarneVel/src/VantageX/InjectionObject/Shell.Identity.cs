using System.Diagnostics;
using GarneVel.InjectionObject;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities.WinRTHelper;

namespace GarneVel.VantageX.InjectionObject
{
    public sealed partial class Shell
    {
        /// <summary>
        /// The app's identity for the web app: a packaged run takes its package's family name and
        /// folder; otherwise the family name Windows reports for this process (none outside a
        /// package) and the program's folder.
        /// </summary>
        public Shell()
        {
            if (VantageAPI.Instance.RunAsUwp)
            {
                var package = Windows.ApplicationModel.Package.Current;
                PackageFamilyName = package.Id.FamilyName;
                InstalledLocation = package.InstalledLocation.Path;
            }
            else
            {
                PackageFamilyName = WinRtUtil.GetPackageFamilyName((uint)Process.GetCurrentProcess().Id);
                InstalledLocation = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            }

            ShellVersion = new InjectVersion();
            // Windows' device family version: major, minor, build and revision in 16 bits each.
            var os = Environment.OSVersion.Version;
            DeviceFamilyVersion = (((ulong)os.Major << 48) | ((ulong)os.Minor << 32) | ((ulong)(ushort)os.Build << 16) | (ushort)Math.Max(os.Revision, 0)).ToString();
            try
            {
                CpuArchitecture = ArchitectureDetector.CpuArchitecture;
            }
            catch (TypeInitializationException e)
            {
                LogUtil.Logger.Warn($"Shell: no processor architecture. ErrMsg: {e.InnerException?.Message}");
            }
        }
    }
}
