/*
 * Stages of a service install or upgrade, ending in success or failure.
 */
namespace GarneVel.Features.Metrics.MetricEventCreator
{
    enum SvcInstallationStatus
    {
        StartInstall,
        StartUpgrade,
        Success,
        Fail
    }
}
