/*
 * Plain property bags with public getters and setters and no logic. One holds a page view's name,
 * context, integer duration, session id and integer online status. One holds a clicked item's
 * name, parent, value and session id. The third holds an item view with a string duration.
 */
using System.Runtime.CompilerServices;

namespace GarneVel.Features.Metrics.Models
{
    public sealed class PageViewMetrics
    {
        public string PageName { get; set; }

        public string PageContext { get; set; }

        public int PageDuration { get; set; }

        public string AppSessionID { get; set; }

        public int OnlineStatus { get; set; }
    }

    public sealed class FeatureClickMetrics
    {
        public string ItemName { get; set; }

        public string ItemParent { get; set; }

        public string ItemValue { get; set; }

        public string AppSessionID { get; set; }
    }

    public sealed class ItemViewMetrics
    {
        public string ItemName { get; set; }

        public string ItemCategory { get; set; }

        public string ItemContext { get; set; }

        public string Duration { get; set; }
    }
}
