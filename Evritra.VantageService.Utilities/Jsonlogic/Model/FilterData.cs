using System.Collections.Generic;
using Evritra.VantageService.Utilities.DeviceInformation;

namespace Evritra.VantageService.Utilities.Jsonlogic.Model
{
    /// <summary>
    /// Filter data as a dictionary: this device's facts under the names filters use ("Brand",
    /// "Geo", ...); subclasses add their own keys. RefreshData reads the facts again.
    /// </summary>
    public class DefaultFilterDataDict : Dictionary<string, object>
    {
        public DefaultFilterDataDict()
        {
            RefreshData();
        }

        public virtual void RefreshData()
        {
            foreach (var item in new DefaultFilterData().ToDictionary())
            {
                this[item.Key] = item.Value;
            }
        }
    }

    /// <summary>
    /// Filter data as an object: this device's facts as properties; subclasses add their own.
    /// </summary>
    public class DefaultFilterData
    {
        public string Brand { get; set; } = Device.Smbios.Brand.ToString();
        public string Family { get; set; } = Device.Smbios.Family;
        public string Manufacturer { get; set; } = Device.Smbios.Manufacturer;
        public string Mtm { get; set; } = Device.Smbios.Mtm;
        public string Mt { get; set; } = Device.Smbios.Mt;
        public string Sku { get; set; } = Device.Smbios.Sku;
        public string BiosVersion { get; set; } = Device.Smbios.BiosVersion;
        public string EnclosureType { get; set; } = Device.Smbios.EvritraEnclosureType.ToString();
        public string OsName { get; set; } = Device.Os.OsName;
        public string OsVersion { get; set; } = Device.Os.OsFullVersion;
        public string OsBitness { get; set; } = Device.Os.OsBitness;
        public string Locale { get; set; } = Device.Os.CurrentLocale;
        public string Geo { get; set; } = Device.Os.CurrentGeo;
        public bool IsSMode { get; set; } = Device.Os.IsSMode;
        public string ProcessorArchitecture { get; set; } = Device.Processor.ProcessorArchitecture;
        public Dictionary<string, string> DeviceTags { get; set; } = Device.Tag.DeviceTags;

        internal Dictionary<string, object> ToDictionary()
        {
            var values = new Dictionary<string, object>();
            foreach (var property in typeof(DefaultFilterData).GetProperties())
            {
                values[property.Name] = property.GetValue(this);
            }

            return values;
        }
    }
}
