/*
 * Holds the keys, registry paths and string values shared by the SLRecs code. The lowercase const
 * choice and result values are what SLRecsNotificationResponder switches on after lowercasing its
 * input. They must therefore stay lowercase, and stay const so they can serve as case labels.
 */
namespace SLRecs
{
    public class SLRecsConstants
    {
        public static readonly string PromotionsADPolicyKey = "B3FA2B6F-4F61-4B57-8E7F-558FF3C40634";
        public static readonly string ADRegistryRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Evritra\E046963F.EvritraCompanion_k1h2ywk1493x8";
        public static readonly string PromotionsSettingsKey = "GenericMessagingAddin.Notifications.SLRecs";
        public static readonly string UITemplateSettingsKey = "GenericMessagingAddin.SLRecsUITemplate";
        public static readonly string NewWindowsVersionFilterSettingsKey = "GenericMessagingAddin.NewWindowsVersionFilter";
        public static readonly string ProtocolWhiteListSettingsKey = "GenericMessagingAddin.ProtocolWhiteList";
        public static readonly string GMARegPath = @"HKEY_CURRENT_USER\Software\Evritra\VantageService\AddinData\GenericMessagingAddin\";
        public static readonly string PageNumberRegKeyName = "SLRecs";
        /// <summary>
        /// Static readonly fields initialize in textual order, so this field must stay after
        /// GMARegPath and PageNumberRegKeyName. GMARegPath already ends with a backslash, so the
        /// result is the SLRecs key directly beneath it.
        /// </summary>
        public static readonly string PageNumberRegPath = GMARegPath + PageNumberRegKeyName;
        public static readonly string PageNumberRegValueName = "PageToLoad";
        /// <summary>
        /// Prefix that a displayed userChoice must start with, compared case-insensitively.
        /// </summary>
        public static readonly string DisplayPrefix = "displayed";
        public static readonly string ParamPrefix = "param?";
        public static readonly string UiTemplate = "uiTemplate";
        public static readonly string Name = "name";
        public static readonly string StartPage = "startPage";
        public static readonly string NotificationId = "notificationid";
        public static readonly string Choice = "choice";
        public static readonly string UserChoice = "userchoice";
        
        /// <summary>
        /// Values of the choice argument to ReceiveNotification; any other value only gets logged.
        /// </summary>
        public const string ContinueChoice = "continue";
        public const string DisplayedChoice = "displayed";
        public const string CloseChoice = "close";
        public const string FinishChoice = "finish";
        public const string ErrorChoice = "error";
        public const string RTLErrorChoice = "rtlerror";
        public const string TimeOutChoice = "timeout";
        public const string SystemErrorChoice = "systemerror";
        /// <summary>
        /// userChoice keys that GetOfferUIResult maps to UiResult values; any unmatched key falls
        /// back to UiDisplayError.
        /// </summary>
        public const string UIDisplayError = "uidisplayerror";
        public const string OfferAccepted = "offeraccepted";
        public const string UIDimissedBySystem = "uidimissedbysystem";
        public const string UIDismissedByUser = "uidismissedbyuser";
        public const string UIDismissedByTimeout = "uidismissedbytimeout";
        public const string OfferDeclined = "offerdeclined";

        public const string ContinueUserChoice = "Continue";
        public const string UIDismissedByUserChoice = "UIDismissedByUser";
        public const string DisplayedUserChoice = "Displayed";
        public const string UIDimissedBySystemChoice = "UIDimissedBySystem";
        public const string UIDismissedByTimeoutUserChoice = "UIDismissedByTimeout";
        public const string UIDisplayErrorChoice = "UIDisplayError";

        /// <summary>
        /// Page reported when a userChoice carries no page suffix, or one that does not parse as an
        /// unsigned integer.
        /// </summary>
        public const int DefaultPageNumber = 1;
    }
}
