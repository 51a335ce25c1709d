// Stand-in for the Windows app-package deployment service (WinRT Windows.Management.Deployment.PackageManager),
// which the contract winmd files describe but only Windows runs. Only the members the code calls. App packages
// (MSIX/Store apps) are a Windows facility: this machine has none installed, so every query finds none.
using System.Collections.Generic;
using Windows.ApplicationModel;

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return new Package[0];
        }
    }
}

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        public PackageId Id { get; } = new PackageId();
    }

    public sealed class PackageId
    {
        public string FamilyName { get; set; }
    }
}
