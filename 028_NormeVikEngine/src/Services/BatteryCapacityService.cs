/*
 * Computes battery health as a percentage of design capacity and flags degradation, returning both
 * as strings. It reads two metadata entries from the group and pulls a short number out of each
 * text. It tries a decimal pattern first and falls back to a whole-number pattern, then divides
 * and formats the result. The dictionary holds a two-decimal health value and a lowercase
 * true/false flag. A parse failure or any exception yields null, so callers must handle null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Factories;
using Group = NormeVik.Core.DataTypes.Group;

namespace NormeVik.Engine.Services
{
    public class BatteryCapacityService
    {
        /// <summary>
        /// Health strictly below this percentage counts as degraded, so exactly 80.00 does not.
        /// </summary>
        private static readonly int _baseDegratedValue = 80;
        private static readonly int _percentMultiplier = 100;
        private static readonly string _fullChargeCapacityString = "FULL_CHARGE_CAPACITY";
        private static readonly string _designCapacityString = "DESIGN_CAPACITY";

        /// <summary>
        /// Matches a standalone token of one or two digits, a dot and one or two digits, such as
        /// "45.60". The integer pattern below is tried only when this one finds nothing.
        /// </summary>
        private static readonly Regex _capacityDecimalValueRegex = new Regex(@"\b(\d{1,2}\.\d{1,2})\b", RegexOptions.Compiled);
        private static readonly Regex _capacityIntValueRegex = new Regex(@"\b(\d{1,2})\b", RegexOptions.Compiled);

        public Dictionary<ComplementaryInformationEntryKeys, string> GetBatteryHealth(Group item)
        {
            try
            {
                // An absent entry raises an exception either here or in the regex match below, and
                // the catch turns that into a null result.
                var fullChargeCapacity = item.MetaInformation.Find(metaInfo => metaInfo.Name == _fullChargeCapacityString).Value;
                var designCapacity = item.MetaInformation.Find(metaInfo => metaInfo.Name == _designCapacityString).Value;

                Match fullChargeCapacityMatch = _capacityDecimalValueRegex.Match(fullChargeCapacity);
                Match designCapacityMatch = _capacityDecimalValueRegex.Match(designCapacity);
                if (!fullChargeCapacityMatch.Success)
                {
                    fullChargeCapacityMatch = _capacityIntValueRegex.Match(fullChargeCapacity);
                }
                if (!designCapacityMatch.Success)
                {
                    designCapacityMatch = _capacityIntValueRegex.Match(designCapacity);
                }

                // When neither pattern matched, Groups[1].Value is empty, TryParse fails and the
                // method falls through to return null. Invariant culture keeps the dot as the
                // decimal separator.
                if (decimal.TryParse(fullChargeCapacityMatch.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal fullChargeCapacityDecimal) &&
                    decimal.TryParse(designCapacityMatch.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal designCapacityDecimal))
                {
                    // Example: full charge 45.60 and design 57 give 45.60 / 57 * 100 = 80,
                    // formatted "80.00" and not degraded. A design capacity of zero throws and
                    // ends in the catch.
                    decimal batterHealth = (fullChargeCapacityDecimal / designCapacityDecimal) * _percentMultiplier;

                    var formattedBatteryHealth = batterHealth.ToString("F2", CultureInfo.InvariantCulture);
                    var formattedIsBatteryDegraded = (batterHealth < _baseDegratedValue).ToString().ToLowerInvariant();

                    LoggerFactory.Info<BatteryCapacityService>($"Battery health: {formattedBatteryHealth}, degraded: {formattedIsBatteryDegraded}", nameof(GetBatteryHealth));

                    return new Dictionary<ComplementaryInformationEntryKeys, string>()
                    {
                        {ComplementaryInformationEntryKeys.BatteryHealth, formattedBatteryHealth},
                        {ComplementaryInformationEntryKeys.IsBatteryDegraded, formattedIsBatteryDegraded},
                    };
                }
            }
            catch (Exception e)
            {
                LoggerFactory.Error<BatteryCapacityService>($"{nameof(GetBatteryHealth)}: there was an exception", e, nameof(GetBatteryHealth));
            }

            return null;
        }
    }
}
