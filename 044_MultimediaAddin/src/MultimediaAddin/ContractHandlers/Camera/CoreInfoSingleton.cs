/*
 * Defines data holders for a camera's name, identifier, location and control ranges, and a lazily
 * created singleton that loads a CoreInfo object from coreinfo.xml in the assembly directory once
 * and returns it on each request.
 */
using MultimediaAddin.PayloadTypes.Camera;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public class CameraContext
    {
        public String FriendlyName
        {
            get;
            set;
        }

        public String SymbolicId
        {
            get;
            set;
        }

        public CameraLocation Location
        {
            get;
            set;
        }

        public MediaControlInformation ContrastInfo
        {
            get;
            set;
        }

        public MediaControlInformation BrightnessInfo
        {
            get;
            set;
        }

        public MediaControlInformation ExposureInfo
        {
            get;
            set;
        }
    }

    public class MediaControlInformation
    {
        public String FriendlyName
        {
            get;
            set;
        }

        public String Id
        {
            get; set;
        }

        public double Minimum
        {
            get; set;
        }

        public double Maximum
        {
            get; set;
        }

        public double Delta
        {
            get; set;
        }

        public double Default
        {
            get; set;
        }

        public bool AutoModeSupported
        {
            get; set;
        }
    }

    public sealed class CoreInfoSingleton
    {
        /// <summary>
        /// Lazy with its default mode creates the instance once even under concurrent first access;
        /// the constructor catches its own errors, so Instance normally returns an object whose
        /// CoreInfo may be null.
        /// </summary>
        private static readonly Lazy<CoreInfoSingleton> lazy = new Lazy<CoreInfoSingleton>(() => new CoreInfoSingleton());

        public static CoreInfoSingleton Instance
        {
            get
            {
                try
                {
                    return lazy.Value;
                }
                catch
                {
                    Evritra.VantageService.Utilities.LogUtil.Logger.Error("CoreInfoSingleton  GetInstance null");
                    return null;
                }
            }
        }

        private CoreInfo ci;
        /// <summary>
        /// The reader ignores DTDs, uses no resolver, does not reject invalid characters and skips
        /// whitespace. A missing file or XML that does not deserialize as CoreInfo leaves ci null
        /// instead of failing construction.
        /// </summary>
        private CoreInfoSingleton()
        {
            XmlSerializer serializer = null;
            XmlReader reader = null;
            try
            {
                serializer = new XmlSerializer(typeof(CoreInfo));
                XmlReaderSettings setting = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null,
                    CheckCharacters = false,
                    IgnoreWhitespace = true
                };
                reader = XmlReader.Create(CameraRuntimeDefs.AssemblyDir + "\\coreinfo.xml", setting);
                ci = (CoreInfo)serializer.Deserialize(reader);
                return;
            }
            catch (Exception)
            {
                ci = null;
                return;
            }
        }

        /// <summary>
        /// Returns the same CoreInfo on every call, or null if loading failed.
        /// </summary>
        public CoreInfo GetCoreInfo()
        {
            return ci;
        }
    }
}
