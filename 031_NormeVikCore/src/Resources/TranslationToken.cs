namespace NormeVik.Core.Resources
{
    /// <summary>
    /// The translation keys the addin hands to the UI, which shows the text of each key in the user's
    /// language; a key's value is its own name.
    /// </summary>
    public static class TranslationToken
    {
        public static string AUDIO_CONTROLLER => nameof(AUDIO_CONTROLLER);
        public static string BATTERY => nameof(BATTERY);
        public static string BLUETOOTH => nameof(BLUETOOTH);
        public static string CPU => nameof(CPU);
        public static string DISPLAY => nameof(DISPLAY);
        public static string DISPLAY_INTERFACE => nameof(DISPLAY_INTERFACE);
        public static string FAN => nameof(FAN);
        public static string MEMORY => nameof(MEMORY);
        public static string MOTHERBOARD => nameof(MOTHERBOARD);
        public static string RAID => nameof(RAID);
        public static string SENSORS => nameof(SENSORS);
        public static string SIM_CARD => nameof(SIM_CARD);
        public static string STORAGE => nameof(STORAGE);
        public static string VIDEO_CARD => nameof(VIDEO_CARD);
        public static string WIRED_ETHERNET => nameof(WIRED_ETHERNET);
        public static string WIRELESS => nameof(WIRELESS);
        public static string AUDIO_CONTROLLER_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(AUDIO_CONTROLLER_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string AUDIO_CONTROLLER_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(AUDIO_CONTROLLER_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string BATTERY_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(BATTERY_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string BATTERY_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(BATTERY_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string BLUETOOTH_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(BLUETOOTH_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string BLUETOOTH_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(BLUETOOTH_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string CPU_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(CPU_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string CPU_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(CPU_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string QUICK_DISPLAY_DESCRIPTION => nameof(QUICK_DISPLAY_DESCRIPTION);
        public static string EXTENDED_DISPLAY_DESCRIPTION => nameof(EXTENDED_DISPLAY_DESCRIPTION);
        public static string QUICK_DISPLAY_INTERFACE_DESCRIPTION => nameof(QUICK_DISPLAY_INTERFACE_DESCRIPTION);
        public static string EXTENDED_DISPLAY_INTERFACE_DESCRIPTION => nameof(EXTENDED_DISPLAY_INTERFACE_DESCRIPTION);
        public static string FAN_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(FAN_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string FAN_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(FAN_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string MEMORY_QUICK_TEST_DESCRIPTION => nameof(MEMORY_QUICK_TEST_DESCRIPTION);
        public static string MEMORY_EXTENDED_TEST_DESCRIPTION => nameof(MEMORY_EXTENDED_TEST_DESCRIPTION);
        public static string MOTHERBOARD_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(MOTHERBOARD_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string MOTHERBOARD_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(MOTHERBOARD_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string RAID_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(RAID_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string RAID_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(RAID_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string SENSORS_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(SENSORS_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string SENSORS_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(SENSORS_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string SIM_CARD_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(SIM_CARD_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string SIM_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(SIM_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string VIDEO_CARD_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(VIDEO_CARD_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string VIDEO_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(VIDEO_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string WIRED_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(WIRED_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string WIRED_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(WIRED_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string WIRELESS_QUICK_DIAGNOSTIC_DESCRIPTION => nameof(WIRELESS_QUICK_DIAGNOSTIC_DESCRIPTION);
        public static string WIRELESS_EXTENDED_DIAGNOSTIC_DESCRIPTION => nameof(WIRELESS_EXTENDED_DIAGNOSTIC_DESCRIPTION);
        public static string QUICK_TESTS_TOOLTIP => nameof(QUICK_TESTS_TOOLTIP);
        public static string EXTENDED_TESTS_TOOLTIP => nameof(EXTENDED_TESTS_TOOLTIP);
        public static string DISABLE_AIRPLANE_MODE => nameof(DISABLE_AIRPLANE_MODE);
        public static string DO_NOT_USE_CPU => nameof(DO_NOT_USE_CPU);
        public static string CONNECT_POWER => nameof(CONNECT_POWER);
        public static string FINAL_RESULT_CODE_SUCCESS => nameof(FINAL_RESULT_CODE_SUCCESS);
        public static string FINAL_RESULT_CODE_FAIL => nameof(FINAL_RESULT_CODE_FAIL);
        public static string RECOVER_BAD_SECTORS => nameof(RECOVER_BAD_SECTORS);
        public static string RECOVER_BAD_SECTORS_SUPPORTED => nameof(RECOVER_BAD_SECTORS_SUPPORTED);
        public static string RECOVER_BAD_SECTORS_NOT_SUPPORTED => nameof(RECOVER_BAD_SECTORS_NOT_SUPPORTED);
    }
}
