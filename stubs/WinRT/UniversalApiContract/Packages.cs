// Run-time stand-in for WinRT's package manager (Windows.Management.Deployment, Windows.ApplicationModel): the Store
// packages installed for the user are the subkeys of HKCU\Software\Evritra\StandIn\Packages, named by package family
// name, each with its "Version" (a.b.c.d); none when the key is absent.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public sealed class PackageId
    {
        internal PackageId(string familyName, PackageVersion version)
        {
            FamilyName = familyName;
            Version = version;
        }

        public string FamilyName { get; }
        public PackageVersion Version { get; }
    }

    public sealed class PackageStatus
    {
        public bool VerifyIsOK() => true;
    }

    public sealed class Package
    {
        internal Package(PackageId id) { Id = id; }

        public PackageId Id { get; }
        public PackageStatus Status { get; } = new PackageStatus();
    }
}

namespace Windows.Management.Deployment
{
    using Windows.ApplicationModel;

    public sealed class PackageManager
    {
        internal const string KeyPath = @"Software\Evritra\StandIn\Packages";

        /// <summary>The current user's packages of that family (an empty user id is the current user).</summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            var found = new List<Package>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath + @"\" + packageFamilyName))
            {
                if (key != null)
                {
                    var parts = ((key.GetValue("Version") as string) ?? "0.0.0.0").Split('.');
                    var version = new PackageVersion();
                    ushort.TryParse(parts[0], out version.Major);
                    if (parts.Length > 1) ushort.TryParse(parts[1], out version.Minor);
                    if (parts.Length > 2) ushort.TryParse(parts[2], out version.Build);
                    if (parts.Length > 3) ushort.TryParse(parts[3], out version.Revision);
                    found.Add(new Package(new PackageId(packageFamilyName, version)));
                }
            }
            return found;
        }
    }
}
