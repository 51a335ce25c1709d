/*
 * Converts between enum values and their names, and between DateTime and text. Every conversion
 * falls back to a default instead of throwing.
 */
using System;

namespace Evritra.Modern.Contracts.Battery.Common
{
    public class ConversionTools
    {
        /// <summary>
        /// Returns val's name when it has one. Otherwise it returns defaultValue's name: an unnamed
        /// value such as an undefined number gets null from GetName, which matches no name in the
        /// list. A non-enum T makes GetNames throw, and String.Empty is returned.
        /// </summary>
        public static string EnumToString<T>(T val, T defaultValue)
        {
            try
            {
                foreach (string item in Enum.GetNames(typeof(T)))
                {
                    string value = Enum.GetName(typeof(T), val);
                    if (value == item)
                    {
                        return item;
                    }
                }

                return Enum.GetName(typeof(T), defaultValue);
            }
            catch (Exception)
            {
                // Nothing to do.
            }

            return String.Empty;
        }

        /// <summary>
        /// Matches by exact, case-sensitive name, so "true" does not match a member named True.
        /// Numeric text is never parsed. No match, or a non-enum T, returns defaultValue.
        /// </summary>
        public static T StringToEnum<T>(string val, T defaultValue)
        {
            try
            {
                Array values = Enum.GetValues(typeof(T));

                foreach (object item in values)
                {
                    string name = Enum.GetName(typeof(T), item);
                    if (name == val)
                    {
                        return (T)item;
                    }
                }
            }
            catch (Exception)
            {
                // Nothing to do.
            }
            return defaultValue;
        }

        /// <summary>
        /// Convert the specified DateTime into string, format: 2006-05-09T21:33:02
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToString(DateTime dt)
        {
            // The "s" format has no fractional seconds and no time zone, so that information is
            // lost in the round trip.
            return dt.ToString("s");
        }

        /// <summary>
        /// Format of the specified string must be: 2006-05-09T21:33:02.sssssss
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(string str)
        {
            DateTime _tmp = DateTime.MinValue;

            // TryParse uses the current culture. Unparsable or null input gives DateTime.MinValue,
            // the same value as a parsed MinValue.
            if (DateTime.TryParse(str, out _tmp))
            {
                return _tmp;
            }
            else
            {
                return DateTime.MinValue;
            }
        }
    }
}
