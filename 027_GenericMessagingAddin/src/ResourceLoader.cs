/*
 * Loads strings from the add-in's embedded resource table through one shared ResourceManager.
 * SLRecs entries are stored packed: GetSLRecsMessage reads the raw entry, strips its padding and
 * Base64-decodes the rest as UTF-8 text.
 */
namespace GenericMessagingAddin
{
    using System;
    using System.Resources;
    using System.Text;
    using GenericMessagingAddin.Resources;

    public class ResourceLoader
    {
        private readonly ResourceManager _resourceManager;
        
        /// <summary>
        /// Built on the first GetInstance call; Lazy's default mode creates exactly one instance,
        /// even when callers race.
        /// </summary>
        private static readonly Lazy<ResourceLoader> Instance = new Lazy<ResourceLoader>(() => new ResourceLoader());

        private ResourceLoader()
        {
            this._resourceManager = new ResourceManager("GenericMessagingAddin.Resources.Resources", typeof(GenericMessagingAddin.Resources.Resources).Assembly);
        }

        public static ResourceLoader GetInstance()
        {
            return Instance.Value;
        }

        public string GetString(string key)
        {
            return this._resourceManager.GetString(key);
        }
        
        public string GetSLRecsMessage(string key)
        {
            return DecodeSLRecsMsg(this.GetString(key));
        }
        
        /// <summary>
        /// The first digit is the count of padding characters after the two digits, and the second
        /// digit is the count at the end. For a value starting "32", three characters after "32"
        /// and the last two characters are dropped. A non-digit prefix, a too-short value or a null
        /// entry makes this throw.
        /// </summary>
        private string DecodeSLRecsMsg(string resourceMsg)
        {
            var randomStringLength = int.Parse(resourceMsg.Substring(0, 1));
            var randomStringLength2 = int.Parse(resourceMsg.Substring(1, 1));
            var msgBase64WithTrail = resourceMsg.Substring(2 + randomStringLength);
            var msgBase64 = msgBase64WithTrail.Substring(0, msgBase64WithTrail.Length - randomStringLength2);
            return Encoding.UTF8.GetString(Convert.FromBase64String(msgBase64));
        }
    }
}
