using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GenericMessagingAddin.Utilities;

namespace GarneVel.Utilities.CVHelper
{
    /// <summary>Checks an installed package folder before its code is run.</summary>
    public static class PackageValidator
    {
        private static readonly string[] CodeFiles = { "*.dll", "*.exe" };

        /// <summary>
        /// Every program file in the folder (and below it, with includeSubfolders) must pass the
        /// code validation; the first that does not is reported as a FileBlockedException.
        /// </summary>
        public static bool ValidatePackageFolder(string folder, bool includeSubfolders)
        {
            var option = includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (var file in CodeFiles.SelectMany(pattern => Directory.GetFiles(folder, pattern, option)))
            {
                if (!CvHelper.IsAssemblyTrusted(file, out var info))
                    throw new FileBlockedException(file, info);
            }
            return true;
        }

        /// <summary>Whether the folder exists, holds program files, and all of them pass the code validation.</summary>
        public static bool ValidatePackage(string folder)
        {
            try
            {
                return Directory.Exists(folder)
                       && CodeFiles.Any(pattern => Directory.GetFiles(folder, pattern).Any())
                       && ValidatePackageFolder(folder, true);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Package {folder} is not valid: {e.Message}");
                return false;
            }
        }

        /// <summary>Whether this process can load the assembly: it exists and is built for any processor or this one.</summary>
        public static bool CanLoadAssembly(string assemblyPath)
        {
            try
            {
                var architecture = AssemblyName.GetAssemblyName(assemblyPath).ProcessorArchitecture;
                switch (architecture)
                {
                    case ProcessorArchitecture.MSIL:
                    case ProcessorArchitecture.None:
                        return true;
                    case ProcessorArchitecture.Amd64:
                        return Environment.Is64BitProcess && !IsArm();
                    case ProcessorArchitecture.X86:
                        return !IsArm();
                    default:
                        return IsArm();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Cannot load {assemblyPath}: {e.Message}");
                return false;
            }
        }

        private static bool IsArm() =>
            Evritra.VantageService.Utilities.DeviceInformation.Device.Processor.ProcessorArchitecture?.StartsWith("ARM", StringComparison.OrdinalIgnoreCase) == true;
    }
}
