namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System.Collections.Generic;

    /// <summary>
    /// The BasicVideoController class.
    /// </summary>
    public class BasicVideoController
    {
        /// <summary>
        /// Keys are upper-case device IDs with the DEV_ prefix stripped; an unlisted device keeps
        /// EUs at 0.
        /// </summary>
        private Dictionary<string, int> _euMap = new Dictionary<string, int>
        {
            { "9A40", 96 }, { "9A78", 48 }, { "9A49", 96 },
            { "4680", 32 }, { "4690", 32 }, { "46A0", 96 }, { "46A3", 48 }, { "46A6", 80 }, { "46A8", 80 }, { "46B3", 48 }, { "46C0", 96 }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicVideoController"/> class.
        /// </summary>
        /// <param name="vid">vendor id.</param>
        /// <param name="did">device id.</param>
        public BasicVideoController(string vid, string did)
        {
            // Upper-casing first lets the prefix strip work on any input casing, e.g. "ven_8086"
            // becomes "8086".
            this.VID = vid.ToUpper().Replace("VEN_", string.Empty);
            this.DID = did.ToUpper().Replace("DEV_", string.Empty);

            // Lookup needs DID normalised first, since the map keys are bare upper-case hex.
            if (this._euMap.ContainsKey(this.DID))
            {
                this.EUs = this._euMap[this.DID];
            }
        }

        /// <summary>
        /// Gets a value indicating vid.
        /// </summary>
        public string VID { get; }

        /// <summary>
        /// Gets a value indicating did.
        /// </summary>
        public string DID { get; }

        /// <summary>
        /// Gets a value indicating eus.
        /// </summary>
        public int EUs { get; }
    }
}
