/*
 * Extension helpers for WPF images and WinRT JSON. One turns a GDI+ icon into a WPF image source,
 * and four read a typed member from a JsonObject. Each JSON reader returns a fixed fallback
 * instead of throwing when the object is null, the key is absent or the value has another JSON
 * type.
 */
using System.Windows.Interop;

namespace GarneVel.Utilities
{
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Windows.Data.Json;

    /// <summary>
    /// Miscellaneous extension methods.
    /// </summary>
    internal static class MiscExtensions
    {
        /// <summary>
        /// Casts <see cref="Icon"/> to <see cref="ImageSource"/>.
        /// </summary>
        internal static ImageSource ToImageSource(this Icon icon)
        {
            // Converts from the icon's native handle at the icon's own size, so the icon must not
            // be disposed before this call.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        #region JsonObject helper Methods

        internal static JsonObject GetJsonObjectObjectValue(this JsonObject jsonObject, string key)
        {
            if (jsonObject == null || !jsonObject.ContainsKey(key) || jsonObject[key].ValueType != JsonValueType.Object)
            {
                return null;
            }

            return jsonObject[key].GetObject();
        }

        internal static string GetJsonObjectStringValue(this JsonObject jsonObject, string key)
        {
            if (jsonObject == null || !jsonObject.ContainsKey(key) || jsonObject[key].ValueType != JsonValueType.String)
            {
                // A JSON null or non-string value also yields an empty string, so absent and empty
                // cannot be told apart.
                return string.Empty;
            }

            return jsonObject[key].GetString();
        }

        internal static double GetJsonObjectNumberValue(this JsonObject jsonObject, string key)
        {
            if (jsonObject == null || !jsonObject.ContainsKey(key) || jsonObject[key].ValueType != JsonValueType.Number)
            {
                // NaN marks a missing value; test it with double.IsNaN, since NaN never equals
                // itself.
                return double.NaN;
            }

            return jsonObject[key].GetNumber();
        }

        internal static bool GetJsonObjectBooleanValue(this JsonObject jsonObject, string key)
        {
            if (jsonObject == null || !jsonObject.ContainsKey(key) || jsonObject[key].ValueType != JsonValueType.Boolean)
            {
                // False is both the fallback and a legitimate stored value.
                return false;
            }

            return jsonObject[key].GetBoolean();
        }

        #endregion
    }
}
