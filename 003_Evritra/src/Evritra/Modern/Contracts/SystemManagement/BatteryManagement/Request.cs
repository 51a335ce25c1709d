using Evritra.Modern.Contracts.Battery.Common;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public class BatteryStatus
    {
        [JsonProperty("slot")]
        public int Slot { get; set; }

        [JsonProperty("setting")]
        public List<Setting> SettingList { get; set; }

        /// <summary>
        /// Slot 0 is the default; BatteryChargeThreshold treats slot 0 and below as having no valid
        /// slot.
        /// </summary>
        public BatteryStatus()
        {
            this.Slot = 0;
            this.SettingList = new List<Setting>();
        }
    }

    public class BatteryResetStatus : BatteryStatus
    {
        // Nothing to add
        public BatteryResetStatus() : base() { }
    }

    public class BatteryMgmtRequest
    {
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }

        public BatteryMgmtRequest()
        {
            this.SettingList = new List<Setting>();
        }
    }

    public class BatteryMgmtResponse
    {
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }

        [JsonProperty("batteryStatus")]
        public List<BatteryStatus> BatteryStatusList { get; set; }

        [JsonProperty("batteryResetStatus")]
        public List<BatteryResetStatus> BatteryResetStatus { get; set; }

        [JsonProperty("batteryChargeThreshold")]
        public List<BatteryChargeThreshold> ChargeThresholdList { get; set; }

        public BatteryMgmtResponse()
        {
            this.SettingList = new List<Setting>();
            this.BatteryStatusList = new List<BatteryStatus>();
            this.BatteryResetStatus = new List<BatteryResetStatus>();
            this.ChargeThresholdList = new List<BatteryChargeThreshold>();
        }
    }

    public class BatteryChargeThreshold
    {
        [JsonProperty("slot")]
        public int Slot { get; set; } // Numerical value representing the battery slot number

        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; } // Set to 1 represents the threshold is enabled should be specified when setting the battery threshold value

        [JsonProperty("startValue")]
        public int StartValue { get; set; } // Numerical value represents the start threshold value

        [JsonProperty("stopValue")]
        public int StopValue { get; set; } // Numerical value represents the end threshold value

        public BatteryChargeThreshold()
        {
            // Creates a disabled hard-zero configuration for all properties
            ConstructorCommon();
        }

        private void ConstructorCommon()
        {
            // ToSetString returns an empty string for any slot of 0 or less, so a default instance
            // yields no set string.
            this.Slot = 0; // There is no valid slot number that equals zero
            this.IsEnabled = false; // Hard disable the threshold by default
            this.StartValue = 0; // Most of the places in the code, this value is set to zero if threshold is disabled
            this.StopValue = 0; // Most of the places in the code, this value is set to zero if threshold is disabled
        }

        /// <summary>
        /// Parses "slot" or "slot, start, stop". Returns null on empty input, on two or on more
        /// than three fields, or on any parse error. Example: "1, 20, 80" gives slot 1, enabled, 20
        /// to 80.
        /// </summary>
        public static BatteryChargeThreshold FromString(string input)
        {
            try
            {
                // Built before the empty check, so an empty input still returns null rather than
                // this default.
                BatteryChargeThreshold threshold = new BatteryChargeThreshold();

                if (string.IsNullOrEmpty(input))
                {
                    return null;
                }

                string[] fields = input.Split(',');

                if (fields.Count() != 3)
                {
                    if (fields.Count() > 1)
                    {
                        return null;
                    }

                    // A single field means slot only, and the result stays disabled with zero
                    // thresholds; for example, "2" gives slot 2, disabled.
                    threshold.Slot = int.Parse(fields[0]);
                    threshold.StartValue = 0;
                    threshold.StopValue = 0;

                    return threshold;
                }
                
                int slotValue = int.Parse(fields[0].Trim());
                int startValue = int.Parse(fields[1].Trim());
                int stopValue = int.Parse(fields[2].Trim());

                // Threshold value has to be between 0 and 100 anyway
                if (startValue <= 0)
                {
                    startValue = 0;
                }

                if (startValue > 100)
                {
                    startValue = 100;
                }

                // Stop value has to be between 0 and 100 anyway
                if (stopValue <= 0)
                {
                    stopValue = 0;
                }

                if (stopValue > 100)
                {
                    stopValue = 100;
                }

                //Start threshold value should be less than stop threshold value
                if (stopValue < startValue)
                {
                    // This could also be enough to lead to a hard disable
                    stopValue = 0;
                    startValue = 0;
                }

                // The threshold counts as enabled exactly when the stop value is above 0, whatever
                // the start value is.
                threshold.IsEnabled = stopValue > 0 ? true : false;

                threshold.Slot = slotValue;
                threshold.StartValue = startValue;
                threshold.StopValue = stopValue;

                return threshold;
            }
            catch (System.Exception)
            {
                // Nothing to do -- We are okay retuning null and worrying about it later
            }
            return null;
        }

        public static string ToSetString(BatteryChargeThreshold args)
        {
            // Returns an empty string when the input cannot be sent; only disabled or valid
            // enabled thresholds produce text.
            if (args.Slot <= 0)
            {
                return string.Empty;
            }

            if (args.IsEnabled == false)
            {
                // A disabled threshold is sent as the slot alone, which FromString reads back as
                // disabled.
                return string.Format("{0}", args.Slot);
            }

            if (args.StartValue < 0 || args.StartValue > 100)
            {
                return string.Empty;
            }

            if (args.StopValue < 0 || args.StopValue > 100)
            {
                return string.Empty;
            }

            if (args.StartValue > args.StopValue)
            {
                return string.Empty;
            }

            // The output uses the same comma-and-space layout that FromString trims and reads
            // back.
            return string.Format("{0}, {1}, {2}", args.Slot, args.StartValue, args.StopValue);
        }
    }
}
