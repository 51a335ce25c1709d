/*
 * Result statuses for a summary. Each one carries a lowercase Description text that code can read
 * through its attribute. Numbering starts at 0 with WARNING.
 */
using System.ComponentModel;

namespace NormeVik.Core.Enums
{
    public enum SummaryResultStatusEnums
    {
        [Description("warning")]
        WARNING,

        [Description("not_applicable")]
        NOT_APPLICABLE,

        [Description("passed")]
        PASSED,

        [Description("canceled")]
        CANCELED,

        [Description("failed")]
        FAILED
    }
}
