using System;
using System.Reflection;

namespace Evritra.Modern.Contracts.Battery.Common
{
    /// <summary>
    /// Reflection helpers that reset instance members of an object in place.
    /// </summary>
    public static class ReflectorTools
    {
        /// <summary>
        /// Initializes the referenced object's all string fields.
        /// Note that, it set the 'null' to string fields instead of 'string.empty'.
        /// </summary>
        /// <param name="obj"></param>
        public static void InitializeObjectStrings(object obj)
        {
            // Runtime fields include private and compiler-generated backing fields, so
            // auto-properties of type string are cleared too.
            var fields = obj.GetType().GetRuntimeFields();
            foreach (var field in fields)
            {
                if (!(field.IsStatic || field.IsLiteral) && field.FieldType == typeof(string))
                {
                    field.SetValue(obj, null);
                }
            }
        }

        /// <summary>
        /// Initializes the referenced oject's all properties.
        /// </summary>
        /// <param name="obj"></param>
        public static void IntializeObjectProperties(object obj)
        {
            // Every settable property gets a fresh instance (an empty string for strings); a type without a
            // public parameterless constructor makes Activator throw and stops the loop part way.
            var t = obj.GetType();
            var props = t.GetRuntimeProperties();
            foreach (var prop in props)
            {
                if (prop.SetMethod != null)
                {
                    // Value types come back as their default, such as 0 or false.
                    object value = prop.PropertyType == typeof(string) ? string.Empty : Activator.CreateInstance(prop.PropertyType);
                    prop.SetValue(obj, value, null);
                }
            }
        }

        /// <summary>
        /// Initializes the referenced oject's all non-static fields,
        /// except literal fields (const fields).
        /// </summary>
        /// <param name="obj"></param>
        public static void IntializeObjectFields(object obj)
        {
            // Only fields declared on the runtime type and its bases are walked; the same
            // constructor rule applies, and string fields are set to an empty string.
            var t = obj.GetType();
            var fields = t.GetRuntimeFields();

            foreach (var field in fields)
            {
                if (!field.IsLiteral && !field.IsStatic)
                {
                    object value = field.FieldType == typeof(string) ? string.Empty : Activator.CreateInstance(field.FieldType);
                    field.SetValue(obj, value);
                }
            }
        }
    }
}
