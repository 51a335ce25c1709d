/*
 * Keyboard user-defined key options, key modifiers, machine types and layouts. Because NONE is -1,
 * LAUNCH_APPLICATION_FILE takes the value 0. In each of the first two enums, MAX is therefore 4,
 * the count of the members before it, not counting NONE.
 */
namespace HeartbeatMetrics.Model.ThinkKBDManager
{
    public enum UserDefinedKeyOptionEnum
    {
        NONE = -1,
        LAUNCH_APPLICATION_FILE,
        OPEN_WEB,
        SEND_KEY_SEQUENCE,
        INPUT_TEXT,
        MAX
    }

    public enum UserDefinedKeyTypeEnum
    {
        USER_DEFINED_KEY = 0,
        USER_DEFINED_KEY_CTRL,
        USER_DEFINED_KEY_ALT,
        USER_DEFINED_KEY_SHIFT,
        MAX

    }

    public enum KBDMachineType
    {
        GrafEvo,
        Other,
    }
    public enum SupportedKeyboardLayout
    {
        Standered,
        Belgium,
        Belgian_Period,
        French,
        French_Canadian,
        German,
        Italian,
        Spanish,
        Turkish_F,
    }
}
