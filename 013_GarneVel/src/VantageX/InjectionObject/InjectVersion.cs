/*
 * Captures the host's four-part version once, at construction. When running as UWP it reads the
 * package identity version; otherwise it reads the executing assembly's version. Every early
 * return leaves the parts at 0, and ToString joins them with dots.
 */
using System.Reflection;
using GarneVel.InjectionObject;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.LogUtil;

namespace GarneVel.VantageX.InjectionObject
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class InjectVersion
    {
        internal InjectVersion()
        {
            // Packaged runs take the version from the package manifest rather than from the
            // assembly.
            if (VantageAPI.Instance.RunAsUwp)
            {
                var package = Windows.ApplicationModel.Package.Current;
                if (package == null || package.Id == null)
                {
                    Logger.Error("InjectVersion: Package.Current or Package.Current.Id is null.");
                    // Bails out with Major, Minor, Build and Revision all left at 0.
                    return;
                }

                var ver = package.Id.Version;
                Major = ver.Major;
                Minor = ver.Minor;
                Build = ver.Build;
                Revision = ver.Revision;
            }
            else
            {
                var asm = Assembly.GetExecutingAssembly();
                if (asm == null)
                {
                    Logger.Error("InjectVersion: GetExecutingAssembly returned null.");
                    return;
                }

                var ver = asm.GetName().Version;
                // A missing assembly version also leaves all four parts at 0.
                if (ver != null)
                {
                    Major = ver.Major;
                    Minor = ver.Minor;
                    Build = ver.Build;
                    Revision = ver.Revision;
                }
            }
        }

        public int Major { get; internal set; }

        public int Minor { get; internal set; }

        public int Build { get; internal set; }

        public int Revision { get; internal set; }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}.{Revision}";
        }
    }
}
