using System.Reflection;

namespace GenericMessagingAddin
{
    public static class Constants
    {
        /// <summary>
        ///     Name of Addin
        /// </summary>
        public const string AddinName = "GenericMessagingAddin";

        /// <summary>
        ///     Format used when generating strings of date and times (with second precision)
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        ///     Format used when generating strings of dates and times (with 4 decimal points precision)
        /// </summary>
        public const string DateTimeFormatHighPrecision = "yyyy-MM-ddTHH:mm:ss.ffff";

        /// <summary>
        ///     Format used when generating string of timespans
        /// </summary>
        public const string TimespanFormat = "d\\:h\\:mm\\:ss";

        /// <summary>
        ///     Format used when generating user facing date strings
        /// </summary>
        public const string DisplayDateFormat = "MM/dd/yyyy";

        /// <summary>
        ///     Template name for SLRecsVar1
        /// </summary>
        public const string SLRecsTemplate1 = "SLRecsVariation1";

        /// <summary>
        ///     Template name for SLRecsVar2
        /// </summary>
        public const string SLRecsTemplate2 = "SLRecsVariation2";

        /// <summary>
        ///     Name of file consumed by the addin
        /// </summary>
        public const string CONFIGTEMPFILENAME = "config.xml";

        /// <summary>
        /// The primary and the slave config addresses both carry the config-3.4 file name, so
        /// changing the config schema means updating both.
        /// </summary>
        public const string CONFIGDOWNLOADURL = "https://downloads.example/enm/sift/msgs/config-3.4.xml";
        public const string CONFIGDOWNLOADURLSlave = "https://downloads.example/enm/sift/msgs/config-3.4-slave.xml";
        /// <summary>
        /// Base address with a trailing slash; message file names are expected to be appended
        /// directly to it.
        /// </summary>
        public const string MESSAGEDOWNLOADURL = "https://downloads.example/enm/sift/msgs/";

        /// <summary>
        /// Package family name in the form name_publisherhash, identifying the companion app.
        /// </summary>
        public const string VantageAppID = "E046963F.EvritraCompanion_k1h2ywk1493x8";

        /// <summary>
        /// Numeric values follow declaration order from 0. Inserting a member in the middle shifts
        /// every later value, which breaks any stored or exchanged numbers.
        /// </summary>
        public enum SearchNotificationMessageType
        {
            All = 0,
            OnlyText,
            OnlyImage,
            WindowsToastMessage,
        }

        public enum WebAppNotificationMessageType
        {
            All = 0,
            OnlyText,
            OnlyImage,
        }

        public enum WebAppNotificationCenterEvent
        {
            New = 0,
            Update,
            OutOfDate,
        }

        /// <summary>
        /// Names match the SLRecsTemplate1 and SLRecsTemplate2 strings, so ToString() on a member
        /// yields the template name.
        /// </summary>
        public enum DesktopTemplateType
        {
            SLRecsVariation1 = 0,
            SLRecsVariation2,
            Generic,
        }

        private static string _cachedAddinVersion;

        public static string AddinVersion
        {
            get
            {
                return _cachedAddinVersion ?? (_cachedAddinVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString()) ?? "0.0.0.0";
            }
        }

        /// <summary>
        /// Full type names that are likely resolved by name at runtime, so renaming a window class
        /// requires updating these strings.
        /// </summary>
        public static readonly string WindowType = "Evritra.Messaging.Desktop.Ui.View.Windows.MessageDisplayWindow";
        public static readonly string SLRecsTwoPageWindow = "Evritra.Messaging.Desktop.Ui.View.Windows.SLRecsTwoPageWindow";
        public static readonly string SLRecsOnePageWindow = "Evritra.Messaging.Desktop.Ui.View.Windows.SLRecsWindow1";

        /// <summary>
        /// These are static fields that are not readonly, so any code can reassign them at runtime.
        /// </summary>
        public static string VantageSvcRegistryKey = @"HKEY_CURRENT_USER\Software\Evritra\VantageService";
        public static string AddinRegistryKey = @"HKEY_CURRENT_USER\Software\Evritra\VantageService\AddinData";
        public static string MessagingRegistryKey = @"HKEY_CURRENT_USER\Software\Evritra\VantageService\AddinData\GenericMessagingAddin";
        /// <summary>
        /// Unlike the keys above, this path has no hive prefix, so the caller has to pick the hive.
        /// </summary>
        public static string UserTagsRegistryKey = @"Software\Evritra\VantageService\UserTags";
    }
}
