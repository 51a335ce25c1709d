/*
 * Converts a WiFiSecurityState to and from a flat array of key/value Setting entries that JSON
 * serializes under SettingList, while State itself stays hidden from the serializer. Reading the
 * array builds entries from State as lowercase boolean text and omits null optional values, except
 * HasEverUsed. Assigning the array resets every State field, then fills each one only from an
 * entry whose key matches and whose text parses. The location permissions travel as one
 * comma-separated string of three or four enum names.
 */
namespace Evritra.Modern.Contracts.WiFiSecurity
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Represents a response for the WiFi Security state.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class WiFiSecurityStateResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WiFiSecurityStateResponse"/> class.
        /// </summary>
        public WiFiSecurityStateResponse()
        {
            // State starts non-null, so the getter can read it and the setter can write into it on
            // a fresh instance.
            this.State = new WiFiSecurityState();
        }

        /// <summary>
        /// Gets or sets the WiFi Security state.
        /// </summary>
        [JsonIgnore]
        public WiFiSecurityState State { get; set; }

        /// <summary>
        /// Gets or sets the list of settings used for serialization.
        /// </summary>
        [JsonProperty("SettingList")]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                // A new list is built on every read, so changing the returned array does not
                // change State.
                var returnValue = new List<Setting>();
                // UserPreference is always written; bool.ToString gives "True", which is
                // lowercased to "true".
                returnValue.Add(new Setting { Key = ContractConstants.Get.KeyUserPreference, Value = this.State.UserPreference.ToString().ToLower() });
                // Written even when null: a null bool? prints as an empty string, so the entry has
                // an empty value, which the setter reads back as null.
                returnValue.Add(new Setting { Key = ContractConstants.Get.KeyHasEverUsed, Value = this.State.HasEverUsed.ToString().ToLower() });
                if (this.State.SystemPolicy != null)
                {
                    returnValue.Add(new Setting { Key = ContractConstants.Get.KeySystemPolicy, Value = this.State.SystemPolicy.ToString().ToLower() });
                }

                if (this.State.IsSupported != null)
                {
                    returnValue.Add(new Setting { Key = ContractConstants.Get.KeyIsSupported, Value = this.State.IsSupported.ToString().ToLower() });
                }

                if (this.State.IsEnabled != null)
                {
                    returnValue.Add(new Setting { Key = ContractConstants.Get.KeyIsEnabled, Value = this.State.IsEnabled.ToString().ToLower() });
                }

                if (this.State.LocationPermission != null)
                {
                    // Tuple.ToString prints "(A, B, C, D)" with empty text for null items, so
                    // lowercasing and trimming the parentheses turns item names X and Y with two
                    // nulls into "x, y, , ".
                    returnValue.Add(new Setting { Key = ContractConstants.Get.KeyLocationPermission, Value = this.State.LocationPermission.ToString().ToLower().Trim(new char[] { '(', ')' }) });
                }

                return returnValue.ToArray();
            }

            set
            {
                // Each field is reset before its lookup, so a missing key or unparsable text
                // leaves false here and null in the nullable fields, never a value from an earlier
                // assignment.
                this.State.UserPreference = false;
                // FirstOrDefault takes the first entry with the key, so later duplicates are
                // ignored; a null array makes it throw ArgumentNullException.
                var setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeyUserPreference);
                if (setting != null && bool.TryParse(setting.Value, out var userPreference))
                {
                    this.State.UserPreference = userPreference;
                }
                
                this.State.HasEverUsed = null;
                setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeyHasEverUsed);
                if (setting != null && bool.TryParse(setting.Value, out var hasEverUsed))
                {
                    this.State.HasEverUsed = hasEverUsed;
                }
                
                this.State.SystemPolicy = null;
                setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeySystemPolicy);
                if (setting != null && bool.TryParse(setting.Value, out var systemPolicy))
                {
                    this.State.SystemPolicy = systemPolicy;
                }

                this.State.IsSupported = null;
                setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeyIsSupported);
                if (setting != null && bool.TryParse(setting.Value, out var isSupported))
                {
                    this.State.IsSupported = isSupported;
                }

                this.State.IsEnabled = null;
                setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeyIsEnabled);
                if (setting != null && bool.TryParse(setting.Value, out var isEnabled))
                {
                    this.State.IsEnabled = isEnabled;
                }

                this.State.LocationPermission = null;
                setting = value.FirstOrDefault(item => item.Key == ContractConstants.Get.KeyLocationPermission);
                if (setting != null)
                {
                    // Splitting "x, y, , " gives four parts, and the parts after the first keep a
                    // leading space from the getter's format; a null value skips parsing.
                    string[] permissions = setting.Value?.Split(',');
                    // Fewer than three parts leaves LocationPermission null; a fourth part is
                    // optional.
                    if (permissions != null && permissions.Count() >= 3)
                    {
                        LocationPermission? foregroundPermission = null;
                        LocationPermission? backgroundPermission = null;
                        LocationPermission? neighborApPermission = null;
                        LocationPermission? wlanAccessPermission = null;
                        // ignoreCase lets the lowercased names from the getter parse back; a part
                        // that fails, such as an empty one, leaves its slot null.
                        if (Enum.TryParse(permissions[0], true, out LocationPermission permission))
                        {
                            foregroundPermission = permission;
                        }

                        if (Enum.TryParse(permissions[1], true, out permission))
                        {
                            backgroundPermission = permission;
                        }

                        if (Enum.TryParse(permissions[2], true, out permission))
                        {
                            neighborApPermission = permission;
                        }

                        // The count is checked first, so a three-part value never indexes past the
                        // end of the array.
                        if (permissions.Count() >= 4 && Enum.TryParse(permissions[3], true, out permission))
                        {
                            wlanAccessPermission = permission;
                        }

                        // Built whenever three or more parts exist, even if every part failed to
                        // parse, which gives a tuple of four nulls.
                        this.State.LocationPermission = new Tuple<LocationPermission?, LocationPermission?, LocationPermission?, LocationPermission?>(foregroundPermission, backgroundPermission, neighborApPermission, wlanAccessPermission);
                    }
                }
            }
        }
    }
}
