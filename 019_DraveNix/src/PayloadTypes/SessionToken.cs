using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// Session Token
    /// </summary>
    public class SessionToken : Serialization<SessionToken>
    {
        /// <summary>
        /// Gets or sets token value
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets type of token
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Override ToString method
        /// </summary>
        /// <returns>type and token separated by a space</returns>
        public override string ToString()
        {
            // An empty Type gives a leading space. Null parts become empty strings when
            // concatenated.
            return this.Type + " " + this.Token;
        }
    }
}
