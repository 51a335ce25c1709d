/*
 * Reads super-resolution data from firmware through WMI. Both public methods call the private
 * WmiQuery, which invokes a named method on every instance of a WMI class in root\wmi, passes it
 * integer input parameters and reads back one integer output property. GetCapability returns that
 * integer as it is, while GetStatus turns it into true only for 1. Neither caller looks at the
 * success flag in the returned tuple, so a failed query shows up only as a negative sentinel value
 * and a log entry.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Management;
    using Evritra.VantageService.Utilities.LogUtil;

    /// <summary>
    /// The EcManager class.
    /// </summary>
    public class EcManager
    {
        private const string WmiNamespace = @"root\wmi";
        private const string WmiClass = "EVRITRA_SR_DATA";
        private const string WmiEvent = "EVRITRA_SR_EVENT";
        private const string WmiGetCapability = "GetCapability";
        private const string WmiGetDataValue = "GetDataValue";
        private const string WmiStartEcMonitor = "StartECMonitor";
        private const string WmiStopEcMonitor = "StopECMonitor";

        private static ManagementEventWatcher _eventwatcher;

        /// <summary>
        /// The GetCapability method, -1 means get capability fail.
        /// </summary>
        /// <returns>value to represent if support sr.</returns>
        public static int GetCapability()
        {
            int capability = -255;

            capability = WmiQuery(
                new Dictionary<string, int>() { { "datatype", 4 } },
                WmiGetCapability,
                "Data",
                WmiGetCapability).Item2;

            Logger.Info(string.Format("SR:GetCapability result {0}", capability));

            // Values outside 0 to 2 are only logged, including the sentinels -255, -500 and -501
            // from WmiQuery, and the caller still receives them unchanged.
            if (capability < 0 || capability > 2)
            {
                Logger.Warn(string.Format("SR:GetCapability result {0} Unknown state", capability));
            }

            return capability;
        }

        /// <summary>
        /// The GetStatus method, false means GetStatus fail.
        /// </summary>
        /// <returns>true when get SR status success.</returns>
        public static bool GetStatus()
        {
            int status = -255;

            // Uses the same input as GetCapability but calls the GetDataValue method; the last
            // argument only labels log lines.
            status = WmiQuery(
                new Dictionary<string, int>() { { "datatype", 4 } },
                WmiGetDataValue,
                "Data",
                "GetStatus").Item2;

            Logger.Info(string.Format("SR:GetStatus result=[{0}]: BIOS&EC is {1}ready", status, status == 1 ? string.Empty : "NOT "));

            if (status == 1)
            {
                return true;
            }
            else
            {
                // Here status can never be 1, so this warns for anything but 0, such as -255 when
                // no instance answered or the query threw.
                if (status != 0 && status != 1)
                {
                    Logger.Warn(string.Format("SR:GetStatus result {0} Unknown state", status));
                }

                return false;
            }
        }

        /// <summary>
        /// Returns (success, result). result starts at -255 and stays there when no instance exists
        /// or every call returns null. -500 and -501 flag an empty method or output name, and in
        /// those cases WMI is never touched. With several instances, the value from the last one
        /// wins.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static Tuple<bool, int> WmiQuery(Dictionary<string, int> keyValuePairs, string method, string outParam = "ret", string refer = "")
        {
            bool success = false;
            int result = -255;

            if (string.IsNullOrEmpty(method))
            {
                result = -500;
            }
            else if (string.IsNullOrEmpty(outParam))
            {
                result = -501;
            }
            else
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WmiNamespace, "SELECT * FROM " + WmiClass))
                    {
                        foreach (ManagementObject mo in searcher.Get())
                        {
                            ManagementBaseObject inParams = mo.GetMethodParameters(method);
                            // With a null keyValuePairs, the parameters object is passed with no
                            // values set.
                            if (keyValuePairs != null)
                            {
                                foreach (KeyValuePair<string, int> kv in keyValuePairs)
                                {
                                    inParams[kv.Key] = kv.Value;
                                }
                            }

                            ManagementBaseObject outParams = mo.InvokeMethod(method, inParams, null);

                            if (outParams != null)
                            {
                                Logger.Info(string.Format("SR:WmiQuery {0} result {1}", refer, outParams[outParam]));
                                // Convert.ToInt32 turns a null output property into 0 and throws
                                // on non-numeric text; the general catch below logs that.
                                result = Convert.ToInt32(outParams[outParam]);
                            }
                        }
                    }

                    // success only means nothing threw. It is also true when no instance was found
                    // and result is still -255.
                    success = true;
                }
                catch (ManagementException e)
                {
                    Logger.Error(string.Format("SR:WmiQuery {0} result {1} management error {2}", refer, result, e.Message));
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("SR:WmiQuery {0} result {1} exception：{2}", refer, result, ex.Message));
                }
            }

            return Tuple.Create(success, result);
        }
    }
}
