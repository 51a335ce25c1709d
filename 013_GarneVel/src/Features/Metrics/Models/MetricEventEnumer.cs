/*
 * Enums that tag metrics with a delivery channel and a target queue.
 */
namespace Features.Metrics.Models
{
    enum DeliveryChannel
    {
        //负责才上报
        Preload,

        ///不负责上报
        NonPreload
    }

    enum MetricsQueue
    {
        GTA,
        Shell,
    }

}
