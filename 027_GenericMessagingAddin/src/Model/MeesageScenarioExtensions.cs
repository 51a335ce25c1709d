/*
 * Turns a MeesageScenario value into its enum name in lowercase; a value with no named member
 * yields its number as text.
 */
using System;

namespace GenericMessagingAddin.Model
{
    public static class MeesageScenarioExtensions
    {
        public static string ToLowerString(this MeesageScenario value)
        {
            return value.ToString().ToLower();
        }
    }
}
