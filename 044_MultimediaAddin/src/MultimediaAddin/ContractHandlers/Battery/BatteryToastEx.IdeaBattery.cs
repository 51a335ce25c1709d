using System;
using System.Globalization;
using System.Management;
using Evritra.VantageService.Utilities.LogUtil;

namespace MultimediaAddin.ContractHandlers.Battery
{
    internal partial class BatteryToastEx
    {
        /// <summary>
        /// Batteries of other brands have no BatteryInfo date: the earliest manufacture date the battery
        /// driver reports (WMI root\WMI BatteryStaticData) stands for the first use, as an InvariantCulture
        /// date string; "" when none is reported.
        /// </summary>
        private string GetIdeaBatteryFirstUseDate()
        {
            DateTime firstUse = DateTime.MaxValue;
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT ManufactureDate FROM BatteryStaticData"))
                {
                    foreach (ManagementBaseObject battery in searcher.Get())
                    {
                        string date = battery["ManufactureDate"] as string;
                        if (!string.IsNullOrEmpty(date))
                        {
                            DateTime manufactured = ManagementDateTimeConverter.ToDateTime(date);
                            firstUse = manufactured < firstUse ? manufactured : firstUse;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("GetIdeaBatteryFirstUseDate Exception: " + e.Message);
            }
            return firstUse == DateTime.MaxValue ? "" : firstUse.ToString(CultureInfo.InvariantCulture);
        }
    }
}
