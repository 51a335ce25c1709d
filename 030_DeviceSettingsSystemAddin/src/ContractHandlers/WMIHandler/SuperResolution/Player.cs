namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    /// <summary>
    /// The Player class.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Gets or sets a value indicating pid.
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating isSupport.
        /// </summary>
        public bool IsSupport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating userModelId.
        /// </summary>
        public string UserModelId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating filter.
        /// </summary>
        public IActionFilter Filter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating suspended.
        /// </summary>
        public bool Suspended { get; set; }
    }
}
