// Device stand-in: the product reads SMBIOS through WMI and Windows facts from the OS, which
// Mono does not offer. This reads the same facts where they can be had here: the registry keys
// Windows keeps them in (HKLM\HARDWARE\DESCRIPTION\System\BIOS, ...\Windows NT\CurrentVersion),
// then Linux's /sys/class/dmi/id, then the runtime's environment; what none gives is null. The vendor's own facts
// (SubBrand, EvritraDeviceId, EvritraEnclosureType by EnclosureType's names) are values of the same BIOS key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.DeviceInformation.OS;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;
using Evritra.VantageService.Utilities.RegistryUtil;

namespace Evritra.VantageService.Utilities.DeviceInformation
{
    public static class Device
    {
        // First: the others read through it while they are built.
        public static RegistryHelper Registry { get; } = new RegistryHelper();

        public static ISmbInfo Smbios { get; } = new SmbInfo();

        public static IWindowsInfo Os { get; } = new WindowsInfo();

        public static ProcessorInfo Processor { get; } = new ProcessorInfo();

        public static TagInfo Tag { get; } = new TagInfo();

        public class ProcessorInfo
        {
            /// <summary>
            /// "x86", "x64", "arm" or "arm64".
            /// </summary>
            public string ProcessorArchitecture { get; } = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

            public string ProcessorType { get; } =
                Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? RuntimeInformation.OSArchitecture.ToString().ToUpperInvariant();
        }

        public class TagInfo
        {
            /// <summary>
            /// The device tags the service keeps in HKLM\SOFTWARE\Evritra\VantageService\DeviceTags.
            /// </summary>
            public Dictionary<string, string> DeviceTags { get; } =
                Registry.QueryAll(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\VantageService\DeviceTags");
        }

        private sealed class SmbInfo : ISmbInfo
        {
            private const string BiosKey = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS";

            public BrandType Brand => GetBrand(Family, Manufacturer);
            public string SubBrand { get; } = Read("SubBrand", null);
            public string Family { get; } = Read("SystemFamily", "product_family");
            public string Manufacturer { get; } = Read("SystemManufacturer", "sys_vendor");
            public string Mtm { get; } = Read("SystemProductName", "product_name");
            public string Mt => Mtm?.Length >= 4 ? Mtm.Substring(0, 4) : Mtm;
            public string Sku { get; } = Read("SystemSKU", "product_sku");
            public string BiosVersion { get; } = Read("BIOSVersion", "bios_version");
            public string BiosDate { get; } = Read("BIOSReleaseDate", "bios_date");
            public string EcVersion { get; } = GetEcVersion();
            public string EvritraSerialNumber { get; } = Read("SystemSerialNumber", "product_serial");
            public string EvritraDeviceId { get; } = Read("EvritraDeviceId", null);
            public EnclosureType EvritraEnclosureType { get; } = GetEnclosureType(Read("EvritraEnclosureType", null), Read("ChassisType", "chassis_type"));

            private static string Read(string registryName, string dmiFile)
            {
                var value = Registry.QueryValue(BiosKey, registryName);
                if (value == null && dmiFile != null)
                {
                    try
                    {
                        value = File.ReadAllText(Path.Combine("/sys/class/dmi/id", dmiFile)).Trim();
                    }
                    catch (Exception)
                    {
                        value = null;
                    }
                }

                return string.IsNullOrEmpty(value) ? null : value;
            }

            private static string GetEcVersion()
            {
                var major = Registry.QueryValue(BiosKey, "ECFirmwareMajorRelease");
                var minor = Registry.QueryValue(BiosKey, "ECFirmwareMinorRelease");
                return major == null ? null : $"{major}.{minor}";
            }

            private static BrandType GetBrand(string family, string manufacturer)
            {
                family ??= string.Empty;
                if (family.IndexOf("ThinkPad", StringComparison.OrdinalIgnoreCase) >= 0) return BrandType.ThinkPad;
                if (family.IndexOf("Think", StringComparison.OrdinalIgnoreCase) >= 0) return BrandType.Think;
                if (family.IndexOf("IdeaPad", StringComparison.OrdinalIgnoreCase) >= 0) return BrandType.Ideapad;
                if (family.IndexOf("Legion", StringComparison.OrdinalIgnoreCase) >= 0) return BrandType.Legion;
                if (string.Equals(manufacturer, "Evritra", StringComparison.OrdinalIgnoreCase)) return BrandType.Evritra;
                return manufacturer == null ? BrandType.None : BrandType.OTHERS;
            }

            /// <summary>
            /// The vendor's enclosure type where the BIOS names one; else SMBIOS chassis types 9 (laptop),
            /// 10 (notebook) and 14 (sub notebook) are laptops.
            /// </summary>
            private static EnclosureType GetEnclosureType(string vendorType, string chassisType)
            {
                if (Enum.TryParse(vendorType, out EnclosureType type)) return type;
                return chassisType == "9" || chassisType == "10" || chassisType == "14" ? EnclosureType.LAPTOP : EnclosureType.UNKNOWN;
            }
        }

        private sealed class WindowsInfo : IWindowsInfo
        {
            private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

            public string OsName { get; } = Registry.QueryValue(CurrentVersionKey, "ProductName") ?? Environment.OSVersion.Platform.ToString();
            public string OsFullVersion { get; } = Environment.OSVersion.Version.ToString();
            public string OsBitness { get; } = Environment.Is64BitOperatingSystem ? "64" : "32";
            public string CurrentLocale => CultureInfo.CurrentUICulture.Name is var name && name.Length > 0 ? name : "en-US";
            public string CurrentGeo => Registry.QueryValue(@"HKEY_CURRENT_USER\Control Panel\International\Geo", "Name") ?? GetRegion();
            public bool IsSMode => false;
            // "Win11" from build 22000 on, else "Win10".
            public string OsSku => (int.TryParse(Registry.QueryValue(CurrentVersionKey, "CurrentBuildNumber"), out var build) ? build : Environment.OSVersion.Version.Build) >= 22000 ? "Win11" : "Win10";

            public DateTime FirstRunDate { get; } =
                long.TryParse(Registry.QueryValue(CurrentVersionKey, "InstallDate"), out var seconds)
                    ? DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime
                    : DateTime.MinValue;

            private static string GetRegion()
            {
                try
                {
                    return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                    return "US";
                }
            }
        }
    }
}
