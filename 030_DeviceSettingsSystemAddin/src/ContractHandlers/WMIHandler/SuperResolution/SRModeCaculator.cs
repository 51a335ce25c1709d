/*
 * Decides a super-resolution hardware mode for this machine and caches it as a string value under
 * HKEY_LOCAL_MACHINE in the 32-bit registry view. GetSRMode returns the cached value when it
 * parses as an SRMode. Otherwise SetSRMode runs Caculate, which inspects physical memory modules
 * and video controllers through WMI, then writes the result back and returns it. Reset deletes the
 * cached value, so the next GetSRMode call computes it again. Registry errors are logged rather
 * than thrown.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Management;
    using Evritra.VantageService.Utilities.LogUtil;
    using Microsoft.Win32;

    /// <summary>
    /// The SRModeCaculator class.
    /// </summary>
    public class SRModeCaculator
    {
        private const string AddinRegPath = @"SOFTWARE\Evritra\VantageService\DeviceSettingsSystemAddin";
        private const string SRModeKey = "SRHardwareMode";

        /// <summary>
        /// The GetSRMode method.
        /// </summary>
        /// <returns>The SR mode.</returns>
        public static SRMode GetSRMode()
        {
            SRMode srMode = SRMode.NotApplicable;
            bool success = false;

            try
            {
                // Registry32 pins the 32-bit view, so a 64-bit process reads the same location a
                // 32-bit one would.
                using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey subkey = root.OpenSubKey(AddinRegPath))
                    {
                        if (subkey != null)
                        {
                            var strValue = subkey.GetValue(SRModeKey, null);

                            if (strValue != null)
                            {
                                // Parsing ignores case. On failure TryParse leaves the default
                                // value in srMode, so it is set back to NotApplicable here.
                                // success stays false, so the stored text is recomputed and
                                // overwritten below.
                                if (Enum.TryParse(strValue.ToString(), true, out srMode))
                                {
                                    success = true;
                                }
                                else
                                {
                                    srMode = SRMode.NotApplicable;
                                }
                            }

                            subkey.Close();
                        }
                    }

                    root.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SRModeCaculator:GetSRMode with error " + ex.Message);
            }

            // caculate and store SRMode
            if (!success)
            {
                // Reached when the key or value is missing, when the text does not parse, or when
                // reading threw. The computed mode is returned even if storing it fails.
                Logger.Info("SRHardwareMode key not exists, check and update");
                srMode = SetSRMode().Item2;
            }

            return srMode;
        }

        /// <summary>
        /// The Reset method.
        /// </summary>
        public static void Reset()
        {
            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey subkey = root.OpenSubKey(AddinRegPath, true))
                    {
                        if (subkey != null)
                        {
                            // The false argument makes a missing value a no-op instead of an
                            // error; a missing key is simply skipped.
                            subkey.DeleteValue(SRModeKey, false);
                            subkey.Close();
                        }
                    }

                    root.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SRModeCaculator:Reset with error " + ex.Message);
            }
        }

        private static Tuple<bool, SRMode> SetSRMode()
        {
            bool success = false;
            // Computed before the try, so an exception escaping Caculate is not caught here and
            // propagates through GetSRMode to its caller.
            SRMode srMode = Caculate();

            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // CreateSubKey opens the key, or creates the whole path if it does not exist
                    // yet; the mode is then stored by its enum name.
                    using (RegistryKey subkey = root.CreateSubKey(AddinRegPath))
                    {
                        if (subkey != null)
                        {
                            subkey.SetValue(SRModeKey, srMode.ToString());
                            subkey.Close();
                        }
                    }

                    root.Close();
                }

                // success is returned, but GetSRMode reads only the mode.
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("SRModeCaculator:SetSRMode {0} with error {1}", srMode, ex.Message));
            }

            return Tuple.Create(success, srMode);
        }

        [ExcludeFromCodeCoverage]
        private static SRMode Caculate()
        {
            List<BasicMemory> memoryInfo = new List<BasicMemory>();
            List<BasicVideoController> videoController = new List<BasicVideoController>();

            try
            {
                using (var memorySearcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PhysicalMemory"))
                {
                    int idx = 0;
                    foreach (ManagementObject memoryModule in memorySearcher.Get())
                    {
                        // Modules missing any of these properties are skipped; the catch below
                        // handles only ManagementException.
                        if (memoryModule["SMBIOSMemoryType"] == null || memoryModule["Speed"] == null || memoryModule["Capacity"] == null)
                        {
                            continue;
                        }

                        // BasicMemory maps the type code to MemoryDeviceType, with unknown codes
                        // becoming Other. It also parses the speed and converts Capacity from
                        // bytes to whole GiB, truncating.
                        var item = new BasicMemory(memoryModule["SMBIOSMemoryType"].ToString(), memoryModule["Speed"].ToString(), memoryModule["Capacity"].ToString());
                        memoryInfo.Add(item);

                        idx++;
                        Logger.Info(string.Format("Memory{0}: Speed:{1}GHz, Type:{2}, Capacity:{3}G", idx, item.CurrentSpeed, item.MemoryType, item.Capacity));
                    }
                }
            }
            catch (ManagementException e)
            {
                Logger.Error("An error occurred while querying for WMI memory data: " + e.Message);
            }

            try
            {
                using (var vidcontrollersearcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_VideoController"))
                {
                    foreach (ManagementObject mo in vidcontrollersearcher.Get())
                    {
                        // Takes the first backslash-separated part of the uppercased PNPDeviceID
                        // that contains "VEN_". A controller with no PNPDeviceID gives null and is
                        // skipped.
                        var vidPnp = mo["PNPDeviceID"]?.ToString().ToUpper().Split('\\').ToList().FirstOrDefault(o => (o.IndexOf("VEN_") >= 0));

                        if (vidPnp != null)
                        {
                            // For example, PCI\VEN_ABCD&DEV_1234&SUBSYS_0 yields the part
                            // VEN_ABCD&DEV_1234&SUBSYS_0. From that part, vid VEN_ABCD and did
                            // DEV_1234 are picked, and BasicVideoController strips the prefixes.
                            List<string> vidDid = vidPnp.Split('&').ToList();
                            string vid = vidDid.FirstOrDefault(o => o.StartsWith("VEN_"));
                            string did = vidDid.FirstOrDefault(o => o.StartsWith("DEV_"));

                            if (vid != null && did != null)
                            {
                                videoController.Add(new BasicVideoController(vid, did));
                            }
                        }

                        Logger.Info(string.Format("PNPDeviceID: {0}", mo["PNPDeviceID"]));
                    }
                }
            }
            catch (ManagementException e)
            {
                Logger.Error("An error occurred while querying for WMI video control data: " + e.Message);
            }

            SRMode capability = SRMode.NotSupport;

            int maxEUs = 0;
            // Only controllers whose VID is "8086" count. maxEUs is the largest EU figure among
            // them and stays 0 when there are none; a device ID missing from
            // BasicVideoController's table counts as 0 EUs.
            var filterVideoController = videoController.Where(o => o.VID == "8086");

            if (filterVideoController.Count() > 0)
            {
                maxEUs = filterVideoController.Max(o => o.EUs);
            }

            // The checks run in order and the first failing one decides the result: EU count, then
            // the memory type of every module, then the speed of the first module.
            if (maxEUs < 32)
            {
                capability = SRMode.NotSupport;
                Logger.Info("EU count < 32，not support SR Mode");
            }
            else if (memoryInfo.Count == 0 || memoryInfo.Any(o => o.MemoryType == MemoryDeviceType.Other))
            {
                capability = SRMode.NotSupport;
                Logger.Info("memory type not meet requirement, not support SR Mode");
            }
            else
            {
                // Only the first module's type and speed drive the factor. The other modules count
                // only toward the channel digit and the total capacity.
                var firstMem = memoryInfo.First();

                /* we change CPU SR Clock to align with EC SR Clock  (3200)*/
                if (firstMem.CurrentSpeed < 3200)
                {
                    capability = SRMode.NotSupport;
                    Logger.Info("memory speed < 3200，not support SR Mode");
                }
                else
                {
                    // DDR Type 100-10-0
                    int factorDdrType = (int)firstMem.MemoryType * 100;

                    int factorRamSpeed;
                    // Speeds from 3200 up to 4799 give 20; 4800 and above give 30.
                    if (firstMem.CurrentSpeed >= 3200 && firstMem.CurrentSpeed < 4800)
                    {
                        factorRamSpeed = 20;
                    }
                    else
                    {
                        factorRamSpeed = 30;
                    }

                    // Channel 1-0
                    int factorChannel = memoryInfo.Count >= 2 ? 1 : 0;

                    // caculate
                    int factor = factorDdrType + factorRamSpeed + factorChannel;
                    Logger.Info("caculate factor: " + factor.ToString());                    
                    // The factor packs three digits: hundreds from the MemoryDeviceType enum
                    // value, tens from speed, and units from module count. For example, an enum
                    // value of 4 with speed 4800 and two modules gives 400 + 30 + 1 = 431. Any
                    // factor not listed below leaves capability at NotSupport.
                    switch (factor)
                    {
                        case 220:
                        case 320:
                        case 420:
                        case 430:
                        case 520:
                        case 530:
                            capability = SRMode.TODO;
                            break;

                        case 221:
                        case 321:
                        case 421:
                        case 521:
                            capability = SRMode.TODO;
                            break;

                        case 431:
                        case 531:
                            // Sums whole GiB across all modules, each already truncated by
                            // BasicMemory.
                            int totalCapacity = memoryInfo.Sum(o => o.Capacity);

                            Logger.Info("totalCapacity is " + totalCapacity.ToString());
                            if (totalCapacity > 8)
                            {
                                Logger.Info("check if capable for C970");
                                capability = SRMode.Default;
                            }
                            else
                            {
                                Logger.Info("need set SRmode for exra requirement for C970");
                                capability = SRMode.TODO;
                            }
                            
                            break;
                    }
                }
            }

            // Logged for every outcome, including the early NotSupport branches, with maxEUs 0
            // when no matching controller was found.
            Logger.Info(string.Format("SR Mode: {0}, EUs: {1}, memory slots: {2}", capability, maxEUs, memoryInfo.Count));
            return capability;
        }
    }
}
