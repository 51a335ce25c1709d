/*
 * Event data for a dependency install: the installed service version, the dependency status and
 * the deployment type. All three are set from constructor arguments and can be reassigned
 * afterwards.
 */
using System;
namespace GarneVel.Dependency
{
    public class InstallDependencyEventArgs : EventArgs
    {
        public InstallDependencyEventArgs(Version installedServiceVersion, DependencyAgent.DependencyStatus dependencyStatus, string deploymentType)
        {
            InstalledServiceVersion = installedServiceVersion;
            DependencyStatus = dependencyStatus;
            DeploymentType = deploymentType;
        }

        public Version InstalledServiceVersion { get; set; }
        public DependencyAgent.DependencyStatus DependencyStatus { get; set; }

        public string DeploymentType { get; set; }
    }
}
