// Stand-in for the Windows app-package deployment service (WinRT Windows.Management.Deployment.PackageManager,
// Windows.ApplicationModel), which only Windows runs. Only the members the code calls. The Store packages installed
// for the user are the subkeys of HKCU\Software\Evritra\StandIn\Packages, named by package family name, each with
// its "Version" (a.b.c.d), and where given its "InstallState" (a PackageInstallState name, e.g. Staged; else Installed)
// and "Status" (OK, else e.g. Tampered: VerifyIsOK is false); none when the key is absent. The same file is compiled
// into the plain assembly the parts without the contract winmd files reference, and into the run-time stand-in
// stubs/WinRT/UniversalApiContract.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Name_Version_Architecture_ResourceId_PublisherId, from the family name Name_PublisherId.</summary>
        public string FullName => FamilyName.Replace("_", $"_{Version.Major}.{Version.Minor}.{Version.Build}.{Version.Revision}_neutral__");
    }

    public sealed class PackageStatus
    {
        private readonly bool _ok;

        internal PackageStatus(bool ok) { _ok = ok; }

        public bool VerifyIsOK() => _ok;
    }

    public sealed class Package
    {
        internal Package(PackageId id, PackageStatus status, Windows.Management.Deployment.PackageInstallState installState)
        {
            Id = id;
            Status = status;
            InstallState = installState;
        }

        public PackageId Id { get; }
        public PackageStatus Status { get; }
        internal Windows.Management.Deployment.PackageInstallState InstallState { get; }
    }
}

namespace Windows.Management.Deployment
{
    using Windows.ApplicationModel;

    public enum PackageInstallState { NotInstalled = 0, Staged = 1, Installed = 2, Paused = 6 }

    public sealed class PackageUserInformation
    {
        internal PackageUserInformation(PackageInstallState installState) { InstallState = installState; }

        public PackageInstallState InstallState { get; }
    }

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
                    if (!Enum.TryParse(key.GetValue("InstallState") as string, out PackageInstallState installState))
                        installState = PackageInstallState.Installed;
                    var status = new PackageStatus(((key.GetValue("Status") as string) ?? "OK") == "OK");
                    found.Add(new Package(new PackageId(packageFamilyName, version), status, installState));
                }
            }
            return found;
        }

        /// <summary>The packages of that family on the machine: here the user's.</summary>
        public IEnumerable<Package> FindPackages(string packageFamilyName) => FindPackagesForUser(string.Empty, packageFamilyName);

        /// <summary>The users who have the package: the current user, with the package's install state, when its family is recorded.</summary>
        public IEnumerable<PackageUserInformation> FindUsers(string packageFullName)
        {
            var parts = packageFullName.Split('_');
            return FindPackages(parts[0] + "_" + parts[parts.Length - 1]).Select(p => new PackageUserInformation(p.InstallState));
        }
    }
}
