/*
 * Carries a battery-management request whose four typed settings are hidden from XML and JSON and
 * travel only as a flat array of key/value Setting entries. XmlSettingListDoNotUse is the
 * serialized member. Assigning that array resets the typed values and refills them from matching
 * keys. Reading the array rebuilds it from whichever typed values are set. Enum values are written
 * and matched by their XmlEnum name when the member has one, otherwise by the member name.
 */
namespace Evritra.Modern.Contracts.BatteryManagement
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using System.Linq;
	using Evritra.VantageService.Utilities.SerializeUtil;
	using System.Reflection;
	using Newtonsoft.Json;

    [XmlRoot("BatteryMgmtRequest", Namespace = null)]
	public sealed class BatteryMgmtRequest : Serialization<BatteryMgmtRequest>
	{
		/// <summary>
		/// Ignored by both serializers, like the next three properties; its value reaches the wire
		/// only through the SettingList array.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public BatteryChargeModeType? BatteryChargeMode { set; get; } = null;

		[XmlIgnore]
		[JsonIgnore]
		public BatteryTemporaryModeType? BatteryTemporaryMode { set; get; } = null;

		[XmlIgnore]
		[JsonIgnore]
		public BatteryNightChargeModeType? BatteryNightChargeMode { set; get; } = null;

		/// <summary>
		/// Written with TimeSpan.ToString and read back with TimeSpan.TryParse, so a value such as
		/// 00:00:30 round-trips.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public TimeSpan? ResponseDuration { set; get; } = null;

		[XmlArray("SettingList")]
		[XmlArrayItem("Setting", typeof(Setting))]
		[JsonProperty("settingList")]
		public Setting[] XmlSettingListDoNotUse
		{
			set
            {
				try
				{
					// Each typed value is cleared before lookup, so a key absent from the incoming
					// array leaves null rather than an earlier value.
					BatteryChargeMode = null;
					// If the array holds the same key twice, later entries are ignored.
					var chargeModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryChargeMode);
					if (chargeModeSetting != null)
					{
						// Tries each enum member in turn and stops at the first whose XML name
						// equals the trimmed value. The comparison is ordinal and case-sensitive,
						// so a value differing only in case matches nothing and BatteryChargeMode
						// stays null.
						foreach (var flag in Enum.GetValues(typeof(BatteryChargeModeType)))
						{
							var xmlEnumAttribute = typeof(BatteryChargeModeType)
								.GetMember(flag.ToString())
								.FirstOrDefault()?
								.GetCustomAttribute<XmlEnumAttribute>();
							var chargeModeName = xmlEnumAttribute == null ? flag.ToString() : xmlEnumAttribute.Name;
							// A Setting with a null Value throws here. The outer catch then
							// abandons the assignment, and every setting parsed after this one
							// stays null.
							if (chargeModeSetting.Value.Trim().Equals(chargeModeName))
							{
								BatteryChargeMode = (BatteryChargeModeType)flag;
								break;
							}
						}
					}

					// Same reset-then-match sequence as the charge mode, applied to the temporary
					// mode key.
					BatteryTemporaryMode = null;
					var temporaryModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryTemporaryMode);
					if (temporaryModeSetting != null)
					{
						foreach (var flag in Enum.GetValues(typeof(BatteryTemporaryModeType)))
						{
							var xmlEnumAttribute = typeof(BatteryTemporaryModeType)
								.GetMember(flag.ToString())
								.FirstOrDefault()?
								.GetCustomAttribute<XmlEnumAttribute>();
							var temporaryModeName = xmlEnumAttribute == null ? flag.ToString() : xmlEnumAttribute.Name;
							if (temporaryModeSetting.Value.Trim().Equals(temporaryModeName))
							{
								BatteryTemporaryMode = (BatteryTemporaryModeType)flag;
								break;
							}
						}
					}

					// FistOrDefault searches the first one that match the filter
					BatteryNightChargeMode = null;
					// Same matching as above, against the night charge mode enum.
					var nightChargeModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryNightChargeMode);
					if (nightChargeModeSetting != null)
					{
						foreach (var flag in Enum.GetValues(typeof(BatteryNightChargeModeType)))
						{
							var xmlEnumAttribute = typeof(BatteryNightChargeModeType)
								.GetMember(flag.ToString())
								.FirstOrDefault()?
								.GetCustomAttribute<XmlEnumAttribute>();
							var chargeModeName = xmlEnumAttribute == null ? flag.ToString() : xmlEnumAttribute.Name;
							if (nightChargeModeSetting.Value.Trim().Equals(chargeModeName))
							{
								BatteryNightChargeMode = (BatteryNightChargeModeType)flag;
								break;
							}
						}
					}

					ResponseDuration = null;
					var responseDurationSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyResponseDuration);
					// An unparseable duration string leaves ResponseDuration null instead of
					// failing the whole assignment.
					if (responseDurationSetting != null && TimeSpan.TryParse(responseDurationSetting.Value, out var timeSpan))
					{
						ResponseDuration = timeSpan;
					}
				}
				catch (Exception)
				{
					//do nothing;
				}
			}

			get
			{
				// A new array is built on every read. Entries follow the fixed order charge,
				// temporary, night charge, then duration, and unset values are omitted, so a
				// request with nothing set yields an empty array.
				var settings = new List<Setting>();
				try
				{
					// The XmlEnum name is written when present, which is the same name the setter
					// compares against, so the value round-trips.
					if (BatteryChargeMode.HasValue)
					{
						// The enum data in xml file without XmlEnumAttribute is not same as the enum data defined in code
						settings.Add(new Setting
						{
							Key = ContractConstants.Get.KeyBatteryChargeMode,
							Value =
								typeof(BatteryChargeModeType)
									.GetMember(BatteryChargeMode.ToString())
									.FirstOrDefault()?
									.GetCustomAttribute<XmlEnumAttribute>() is XmlEnumAttribute xmlEnumAttribute
									? xmlEnumAttribute.Name
									: BatteryChargeMode.ToString()
						});
					}

					if (BatteryTemporaryMode.HasValue)
					{
						settings.Add(new Setting
						{
							Key = ContractConstants.Get.KeyBatteryTemporaryMode,
							Value =
								typeof(BatteryTemporaryModeType)
									.GetMember(BatteryTemporaryMode.ToString())
									.FirstOrDefault()?
									.GetCustomAttribute<XmlEnumAttribute>() is XmlEnumAttribute xmlEnumAttribute
									? xmlEnumAttribute.Name
									: BatteryTemporaryMode.ToString()
						});
					}

					if (BatteryNightChargeMode.HasValue)
					{
						settings.Add(new Setting
						{
							Key = ContractConstants.Get.KeyBatteryNightChargeMode,
							Value =
								typeof(BatteryNightChargeModeType)
									.GetMember(BatteryNightChargeMode.ToString())
									.FirstOrDefault()?
									.GetCustomAttribute<XmlEnumAttribute>() is XmlEnumAttribute xmlEnumAttribute
									? xmlEnumAttribute.Name
									: BatteryNightChargeMode.ToString()
						});
					}

					// Nullable ToString yields the TimeSpan's own text, e.g. 00:01:30, which
					// TryParse in the setter accepts.
					if (ResponseDuration.HasValue)
					{
						settings.Add(new Setting
						{
							Key = ContractConstants.Get.KeyResponseDuration,
							Value = ResponseDuration.ToString()
						});
					}
				}
				catch (Exception)
				{
					//do nothing;
				}

				// If building fails partway, the entries already added are still returned.
				return settings.ToArray();
			}
		}
	}
}
