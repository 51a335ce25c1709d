namespace GarneVel.Features.Metrics.Models
{
    /// <summary>
    /// Defaults describe a failure (not success, not ignored, code 400) until a response says
    /// otherwise.
    /// </summary>
    class MetricsPostResult
    {
        /// <summary>
        ///  initializes a new instance of the <see cref="MetricsPostResult"/> class
        ///  Metrics post result class
        /// </summary>
        public MetricsPostResult()
        {
            this.Success = false;
            this.IgnoreEvent = false;
            this.ErrorCode = 400;
        }

        /// <summary>
        /// Gets or sets a value indicating whether true if successful, otherwise false.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether true if the LUDP event should be ignored, otherwise false.
        /// </summary>
        public bool IgnoreEvent { get; set; }

        /// <summary>
        /// Gets or sets result status
        /// </summary>
        public int ErrorCode { get; set; }
    }
}
