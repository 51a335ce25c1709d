/*
 * Checks whether any device currently present in a named Windows setup class has a hardware id
 * matching one of a set of patterns, using the SetupAPI functions through Vanara. The entry point
 * splits a pipe-separated path and turns its first part into one or more class GUIDs, then tries
 * each GUID in turn. For each GUID the present devices are enumerated and their hardware id string
 * list is read and compared. Failures in the GUID lookup and device enumeration are logged as
 * warnings and count as no match, and the first match ends the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.StringUtil;
using Vanara.PInvoke;

namespace GenericMessagingAddin.Services.Evaluation
{
    public static class PnpDeviceIdDetector
    {
        public static bool IsHardwareIdsMatch(string name, string path, string[] patterns)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path))
            {
                return false;
            }

            // The path must split into exactly two parts on '|'. For example, "Net | x" gives
            // ["Net", "x"] after trimming, while a path with no '|' or with two of them returns
            // false.
            var items = path.Split('|').Select(p => p.Trim()).ToArray();
            if (items.Length != 2)
            {
                return false;
            }

            var guids = GetClassGuidFromName(items[0]);
            foreach (var g in guids)
            {
                // single className may have multiple guid values, if any of the guids match the hardware id pattern, return true
                if (CheckHIdsMatchForClassGuid(g, patterns))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A pattern containing '*' becomes a regex in which each '*' matches any run of characters
        /// and everything else is literal; "VEN_8086*DEV_1234" becomes "VEN_8086.*DEV_1234". The
        /// regex is not anchored, so it can match anywhere in the id. Without '*', the pattern is a
        /// case-insensitive substring test.
        /// </summary>
        private static bool IsMatch(string hardwareId, string pattern)
        {
            if (pattern.Contains('*'))
            {
                pattern = Regex.Escape(pattern).Replace("\\*", ".*");
                return Regex.IsMatch(hardwareId, pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            }

            return hardwareId.Contains(pattern, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool CheckHIdsMatchForClassGuid(Guid guid, string[] patterns)
        {
            try
            {
                // Only devices present now are listed, so hardware that was seen before but is now
                // absent is not matched.
                // The handle is closed when the method leaves, including after an early return
                // true; closing it destroys the list.
                using var deviceInfoSet = SetupAPI.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, SetupAPI.DIGCF.DIGCF_PRESENT);

                if (deviceInfoSet != IntPtr.Zero)
                {
                    // cbSize must be set to the structure size before SetupDiEnumDeviceInfo is
                    // called, as the Win32 API requires.
                    var deviceInfoData = new SetupAPI.SP_DEVINFO_DATA();
                    deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);

                    uint deviceIndex = 0;
                    // Enumeration returns false once deviceIndex passes the last device, which
                    // ends the loop. The same SP_DEVINFO_DATA is reused for each device.
                    while (SetupAPI.SetupDiEnumDeviceInfo(deviceInfoSet, deviceIndex, ref deviceInfoData))
                    {
                        if (CheckHIdsMatchForDevice(patterns, deviceInfoSet, deviceInfoData))
                        {
                            return true;
                        }
                        deviceIndex++;
                    }
                }

                var error = Marshal.GetLastWin32Error();
                LogUtil.Logger.Warn($"Failed to get device property. Error code: {error}");
            }
            catch (Exception ex)
            {
                // Just skip the current guid if failed to check
                LogUtil.Logger.Warn(ex.Message);
            }

            return false;
        }

        private static bool CheckHIdsMatchForDevice(string[] patterns, Vanara.PInvoke.SetupAPI.SafeHDEVINFO deviceInfoSet, Vanara.PInvoke.SetupAPI.SP_DEVINFO_DATA deviceInfoData)
        {
            SetupAPI.DEVPROPTYPE propType;
            uint reqSize;
            // This first call passes no buffer and a size of 0 only to learn the required size in
            // bytes through reqSize.
            SetupAPI.SetupDiGetDeviceProperty(deviceInfoSet, ref deviceInfoData, ref SetupAPI.DEVPKEY_Device_HardwareIds, out propType, IntPtr.Zero, 0, out reqSize);

            if (reqSize > 0)
            {
                // hardware ids should + a '\0' in the end, the total size can't be too small
                var buffer = Marshal.AllocHGlobal((int)reqSize);
                // The unmanaged buffer is freed when the method leaves, on every return path.
                using var dispose = new DisposeAction(() => Marshal.FreeHGlobal(buffer));

                if (SetupAPI.SetupDiGetDeviceProperty(deviceInfoSet, ref deviceInfoData, ref SetupAPI.DEVPKEY_Device_HardwareIds, out propType, buffer, reqSize, out var requiredSize, 0))
                {
                    // Only a string-list property is parsed; any other property type counts as no
                    // match for this device.
                    if (propType == SetupAPI.DEVPROPTYPE.DEVPROP_TYPE_STRING_LIST)
                    {
                        var hardwareIds = ConvertBufferToStringList(buffer);

                        // The device matches when any of its hardware ids matches any of the
                        // patterns.
                        return hardwareIds.Any(hardwareId => patterns.Any(p => IsMatch(hardwareId, p)));
                    }
                }
            }

            return false;
        }

        private static Guid[] GetClassGuidFromName(string className)
        {
            try
            {
                // Same two-call pattern: the first call, with a null array, reports how many GUIDs
                // the class name maps to. If that is zero, the method falls through to an empty
                // array, so the caller's loop finds nothing.
                SetupAPI.SetupDiClassGuidsFromName(className, null, 0, out uint size);
                if (size > 0)
                {
                    var guid = new Guid[size];
                    if (SetupAPI.SetupDiClassGuidsFromName(className, guid, (uint)guid.Length, out size))
                    {
                        return guid;
                    }

                    var error = Marshal.GetLastWin32Error();
                    LogUtil.Logger.Warn($"Fail to call SetupDiClassGuidsFromName, errorCode: {error}");
                    return Array.Empty<Guid>();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return Array.Empty<Guid>();
        }

        private static List<string> ConvertBufferToStringList(IntPtr buffer)
        {
            var list = new List<string>();
            var offset = 0;

            // The list is a run of UTF-16 strings, each ending in '\0', with an empty string
            // marking the end. Offsets are in bytes, two per character plus the terminator. For
            // "ABC\0DE\0\0" the offsets are 0, then (3+1)*2 = 8, then 8+(2+1)*2 = 14, where the
            // empty string stops the loop.
            while (true)
            {
                var item = Marshal.PtrToStringUni(buffer + offset);
                if (string.IsNullOrEmpty(item))
                {
                    break;
                }
                list.Add(item);

                offset += (item.Length + 1) * 2; // will have a '\0' in the end
            }

            return list;
        }
    }
}
