namespace DeviceSettingsSystemAddin.PayloadTypes.SuperResolution
{
    /// <summary>
    /// Set-Rating payload and the "Rating" setting of Get-Capability.
    /// </summary>
    public class SRRating
    {
        public int Score { get; set; }

        public int Level { get; set; }
    }
}
