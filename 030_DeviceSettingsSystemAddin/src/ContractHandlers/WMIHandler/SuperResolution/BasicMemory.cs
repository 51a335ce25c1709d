namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System.Collections.Generic;

    /// <summary>
    /// The BasicMemory class.
    /// </summary>
    public class BasicMemory
    {
        /// <summary>
        /// Keys are SMBIOS memory type codes as strings; any code not listed becomes Other.
        /// </summary>
        private Dictionary<string, MemoryDeviceType> _memoryTypeMap = new Dictionary<string, MemoryDeviceType>
        {
            { "24", MemoryDeviceType.DDR3 }, 
            { "26", MemoryDeviceType.DDR4 }, 
            { "30", MemoryDeviceType.LPDDR4 }, 
            { "34", MemoryDeviceType.DDR5 },
            { "35", MemoryDeviceType.LPDDR5 }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicMemory" /> class.
        /// </summary>
        /// <param name="memoryType">memoryType.</param>
        /// <param name="speed">speed.</param>
        /// <param name="size">size.</param>
        public BasicMemory(string memoryType, string speed, string size)
        {
            // A speed that does not parse leaves CurrentSpeed at 0, which fails the 3200 speed
            // check later.
            int.TryParse(speed, out int intSpeed);
            this.CurrentSpeed = intSpeed;

            if (this._memoryTypeMap.ContainsKey(memoryType))
            {
                this.MemoryType = this._memoryTypeMap[memoryType];
            }
            else
            {
                // Other marks unsupported memory; one such module makes the whole machine
                // NotSupport.
                this.MemoryType = MemoryDeviceType.Other;
            }

            long.TryParse(size, out long longSize);
            // Whole gigabytes, rounded down: 8589934592 bytes gives 8, and anything under 1 GiB
            // gives 0.
            this.Capacity = (int)(longSize / (1024 * 1024 * 1024));
        }

        /// <summary>
        /// Gets a value indicating memory type.
        /// </summary>
        public MemoryDeviceType MemoryType { get; }

        /// <summary>
        /// Gets a value indicating speed.
        /// </summary>
        public int CurrentSpeed { get; }

        /// <summary>
        /// Gets a value indicating capacity.
        /// </summary>
        public int Capacity { get; }
    }
}
