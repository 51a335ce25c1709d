using Evritra.VantageService.Utilities.SerializeUtil;

namespace DeviceSettingsSystemAddin.Event
{
    /// <summary>
    /// Arguments of the custom event SuperResolution.StatusChangeEvent.
    /// </summary>
    public class BasicStatusChangeEventArgs : Serialization<BasicStatusChangeEventArgs>
    {
        public string NewValue { get; set; }
    }
}
