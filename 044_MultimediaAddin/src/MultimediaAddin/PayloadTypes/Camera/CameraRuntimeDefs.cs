/*
 * Holds static lookup tables and process facts used by the camera code: privacy permission codes,
 * maps between numeric states and display strings, and a two-way map between location names and
 * CameraLocation values. The static readonly fields are computed once, when the type is first
 * used. Mods is a snapshot of the assemblies loaded at that moment and excludes any loaded later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MultimediaAddin.PayloadTypes.Camera
{
    public static class CameraRuntimeDefs
    {
        /// <summary>
        /// Zero means allowed, and each negative value names a different denial. Only
        /// AppsNotAllowed and DeviceNotAllowed appear in StateOnOff.
        /// </summary>
        public enum PrivacyPermissionType
        {
            Allowed = 0,
            DeviceNotAllowed = -1,
            AppsNotAllowed = -2,
            DesktopNotAllowed = -3,
            UINotAllowed = -4,
            UIAndDesktopNotAllowed = -5,
            Invalid = -100,
        }

        public static readonly string AssemblyHost = AppDomain.CurrentDomain.FriendlyName;
        public static readonly string AssemblyName = Assembly.GetExecutingAssembly()?.FullName;
        public static readonly string AssemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location);
        public static readonly Assembly[] Mods = AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Joins the roaming AppData path with a literal "\lms", with no other path handling.
        /// </summary>
        public static readonly string lmsDir = string.Concat(
             Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\lms");

        /// <summary>
        /// Example: -2 gives "NoPermission", 1 gives "On", and 255 gives "255". A code with no
        /// entry, such as -3, makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> StateOnOff = new Dictionary<int, string>() {
                { (int)PrivacyPermissionType.AppsNotAllowed, "NoPermission" },
                { (int)PrivacyPermissionType.DeviceNotAllowed, "NoSupport" },
                { 0, "Off" },
                { 1, "On" },
                { 255, "255" }
        };

        /// <summary>
        /// Matching is case-insensitive, so "ON" and "on" both give 1. Only "On" and "Off" are
        /// accepted.
        /// </summary>
        public static Dictionary<string, int> State01 = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
                {"On", 1},
                {"Off", 0} };

        /// <summary>
        /// Parsing ignores case, so "FRONT" gives CameraLocation.Front. LocationStr maps back to
        /// the lowercase form.
        /// </summary>
        public static Dictionary<string, CameraLocation> Location = new Dictionary<string, CameraLocation>(StringComparer.OrdinalIgnoreCase) {
            {"all", CameraLocation.All },
            {"front", CameraLocation.Front },
            {"rear", CameraLocation.Rear },
        };

        public static Dictionary<CameraLocation, string> LocationStr = new Dictionary<CameraLocation, string>() {
            {CameraLocation.All, "all" },
            {CameraLocation.Front, "front" },
            {CameraLocation.Rear, "rear" },
        };
    }
}
