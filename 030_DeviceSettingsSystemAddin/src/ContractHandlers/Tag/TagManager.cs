/*
 * A process-wide singleton that maps a TagType to an ITag implementation and calls Create or
 * Remove on it. Any exception is logged and swallowed. Tag types without a mapping are ignored.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;

namespace DeviceSettingsSystemAddin.ContractHandlers.Tag
{
    public class TagManager
    {
        /// <summary>
        /// Lazy constructs the instance once, thread-safely, on the first GetIntance call.
        /// </summary>
        private static Lazy<TagManager> instance = new Lazy<TagManager>(() => { return new TagManager(); });

        public static TagManager GetIntance()
        {
            return instance.Value;
        }

        public void CreateTag(TagType tagType)
        {
            try
            {
                var tag = GetTagInstance(tagType);
                if (tag != null)
                {
                    tag.Create();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("create tag {0} error: {1}", tagType, ex.Message));
            }
        }

        public void RemoveTag(TagType tagType)
        {
            try
            {
                var tag = GetTagInstance(tagType);
                if (tag != null)
                {
                    tag.Remove();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("remove tag {0} error: {1}", tagType, ex.Message));
            }
        }

        /// <summary>
        /// Returns a new instance on every call, so no state carries over between Create and
        /// Remove. Any type other than SuperResolution returns null.
        /// </summary>
        private ITag GetTagInstance(TagType tagType)
        {
            ITag tagInstance = null;

            if (tagType == TagType.SuperResolution)
            {
                tagInstance = new SuperResolutionTag();
            }

            return tagInstance;
        }
    }
}
