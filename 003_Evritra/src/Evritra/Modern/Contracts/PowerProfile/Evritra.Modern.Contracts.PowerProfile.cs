/*
 * Carries power agenda contracts that serialize the same way to JSON through Newtonsoft and to XML
 * through XmlSerializer. PowerAgenda hides each typed property from both serializers and exposes
 * them only as one flat array of key/value Setting entries, so the wire form is a setting list
 * rather than named fields. Its getter builds that list from the current properties and its setter
 * rebuilds the properties from a received list. The other classes wrap a single agenda, a list of
 * agendas or a list of exception strings for requests and responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.PowerProfile
{
	public sealed class PowerAgenda
	{
		/// <summary>
		/// Every typed property below is ignored by both serializers and travels only inside
		/// XmlSettingList under its own key.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public string ID { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string Name { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public PowerAgendaOpertionType? Operation { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public PowerAgendaActionType? AgendaAction { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public PowerAgendaStatusType? Enabled { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public PowerAgendaFrequencyType? Frequency { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string DaysOfWeek { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public PowerAgendaSmartShutDownType? SmartShutDown { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string StartTime { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string EndTime { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string Param { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public string RestoreParam { get; set; }

		/// <summary>
		/// Feeds both the JSON "settingList" field and the XML SettingList element, so both formats
		/// share one key/value layout.
		/// </summary>
		[JsonProperty("settingList")]
		[XmlArray("SettingList")]
		[XmlArrayItem("Setting", typeof(Setting))]
		public Setting[] XmlSettingList
		{
			get
			{
				// Settings come out in this fixed order, and unset properties are skipped. For
				// example, with only ID "7" and Frequency set, the array has two entries: the ID
				// key with "7", then the frequency key with the enum name.
				var settings = new List<Setting>();
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaID, ID);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaName, Name);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaOperation, Operation?.ToString());
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaAction, AgendaAction?.ToString());
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaStatus, Enabled?.ToString());
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaFrequency, Frequency?.ToString());
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaFrequencyWeeklyEvery, DaysOfWeek);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaIsSmartShutDown, SmartShutDown?.ToString());
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaStartTime, StartTime);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaEndTime, EndTime);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaParam, Param);
				AddSetting(settings, ContractConstants.Get.KeyPowerAgendaRestoreParam, RestoreParam);
				return settings.ToArray();
			}
			set
			{
				// If a key appears more than once, the first entry wins. If value is null,
				// FirstOrDefault throws ArgumentNullException on the first lookup.
				Func<string, Setting> find = key => value.FirstOrDefault(setting => setting.Key == key);

				// Clearing first means a key missing from the incoming list leaves this property
				// null, not its earlier value.
				ID = null;
				Setting found = find(ContractConstants.Get.KeyPowerAgendaID);
				if (found != null)
				{
					ID = found.Value;
				}

				Name = null;
				found = find(ContractConstants.Get.KeyPowerAgendaName);
				if (found != null)
				{
					Name = found.Value;
				}

				// The enum properties and DaysOfWeek are not cleared, so a missing key keeps
				// whatever value the object already held.
				found = find(ContractConstants.Get.KeyPowerAgendaOperation);
				if (found != null)
				{
					// A value that names no member of the enum makes Enum.Parse throw, and the
					// rest of the setter does not run.
					Operation = ParseEnum<PowerAgendaOpertionType>(found.Value);
				}

				found = find(ContractConstants.Get.KeyPowerAgendaAction);
				if (found != null)
				{
					AgendaAction = ParseEnum<PowerAgendaActionType>(found.Value);
				}

				found = find(ContractConstants.Get.KeyPowerAgendaStatus);
				if (found != null)
				{
					Enabled = ParseEnum<PowerAgendaStatusType>(found.Value);
				}

				found = find(ContractConstants.Get.KeyPowerAgendaFrequency);
				if (found != null)
				{
					Frequency = ParseEnum<PowerAgendaFrequencyType>(found.Value);
				}

				found = find(ContractConstants.Get.KeyPowerAgendaFrequencyWeeklyEvery);
				if (found != null)
				{
					DaysOfWeek = found.Value;
				}

				found = find(ContractConstants.Get.KeyPowerAgendaIsSmartShutDown);
				if (found != null)
				{
					SmartShutDown = ParseEnum<PowerAgendaSmartShutDownType>(found.Value);
				}

				StartTime = null;
				found = find(ContractConstants.Get.KeyPowerAgendaStartTime);
				if (found != null)
				{
					StartTime = found.Value;
				}

				EndTime = null;
				found = find(ContractConstants.Get.KeyPowerAgendaEndTime);
				if (found != null)
				{
					EndTime = found.Value;
				}

				Param = null;
				found = find(ContractConstants.Get.KeyPowerAgendaParam);
				if (found != null)
				{
					Param = found.Value;
				}

				RestoreParam = null;
				found = find(ContractConstants.Get.KeyPowerAgendaRestoreParam);
				if (found != null)
				{
					RestoreParam = found.Value;
				}
			}
		}

		public PowerAgenda()
		{
		}

		/// <summary>
		/// Only null is skipped, so an empty string still produces a setting. Null enum properties
		/// therefore never appear in the list.
		/// </summary>
		private static void AddSetting(List<Setting> settings, string key, string value)
		{
			if (value != null)
			{
				settings.Add(new Setting { Key = key, Value = value });
			}
		}

		/// <summary>
		/// Enum.Parse is case-sensitive here, and it also accepts numeric strings such as "1".
		/// </summary>
		private static T ParseEnum<T>(string value) where T : struct
		{
			return (T)Enum.Parse(typeof(T), value);
		}
	}

	/// <summary>
	/// Holds the exception entries as plain strings, each written as an Exception element in XML.
	/// </summary>
	public sealed class PowerAgendaException
	{
		[JsonProperty("exceptions")]
		[XmlArray("Exceptions")]
		[XmlArrayItem("Exception", typeof(string))]
		public string[] ExceptionList { get; set; }

		public PowerAgendaException()
		{
		}
	}

	/// <summary>
	/// Request and response carry the same exception-list shape under the "exceptions" name.
	/// </summary>
	public sealed class PowerAgendaExceptionRequest
	{
		[JsonProperty("exceptions")]
		[XmlElement("Exceptions")]
		public PowerAgendaException Exceptions { get; set; }

		public PowerAgendaExceptionRequest()
		{
		}
	}

	public sealed class PowerAgendaExceptionResponse
	{
		[JsonProperty("exceptions")]
		[XmlElement("Exceptions")]
		public PowerAgendaException Exceptions { get; set; }

		public PowerAgendaExceptionResponse()
		{
		}
	}

	public sealed class PowerAgendaRequest
	{
		[JsonProperty("powerAgenda")]
		[XmlElement("PowerAgenda", typeof(PowerAgenda))]
		public PowerAgenda CurrentAgenda { get; set; }

		public PowerAgendaRequest()
		{
		}
	}

	/// <summary>
	/// Each agenda in the list serializes through its own setting list.
	/// </summary>
	public sealed class PowerAgendaTaskList
	{
		[JsonProperty("powerAgendaList")]
		[XmlArray("PowerAgendaList")]
		[XmlArrayItem("PowerAgenda", typeof(PowerAgenda))]
		public PowerAgenda[] TaskList { get; set; }

		public PowerAgendaTaskList()
		{
		}
	}

	/// <summary>
	/// Uses the same PowerAgenda shape as the task list, but with the RunningTask element name in
	/// XML.
	/// </summary>
	public sealed class RunningAgendaTaskCollection
	{
		[JsonProperty("runningPowerAgendas")]
		[XmlArray("RunningPowerAgendas")]
		[XmlArrayItem("RunningTask", typeof(PowerAgenda))]
		public PowerAgenda[] RunningTaskList { get; set; }

		public RunningAgendaTaskCollection()
		{
		}
	}
}
