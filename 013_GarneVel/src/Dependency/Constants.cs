namespace GarneVel.Dependency;

/// <summary>
/// The dependency pages DependencyAgent navigates to. StartupHelper routes by the page path; the
/// pages read the failed/upgrade flags from the query.
/// </summary>
internal static class Constants
{
    public const string InstallDependencyPage = "/Views/Dependency/InstallDependencyPage.xaml";
    public const string InstallDependencyFailedPage = InstallDependencyPage + "?failed=true";
    public const string UpgradingDependencyPage = InstallDependencyPage + "?upgrade=true";
    public const string InstallRootCertPage = "/Views/Dependency/InstallRootCertPage.xaml";
    public const string InstallRootCertFailedPage = InstallRootCertPage + "?failed=true";
}
