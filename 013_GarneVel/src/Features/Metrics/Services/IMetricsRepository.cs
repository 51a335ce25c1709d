/*
 * Contract for a queue-like metrics store: peek at or pop the top event, and add, update or remove
 * string items.
 */
using GarneVel.Features.Metrics.Models;

namespace GarneVel.Features.Metrics.Services
{
    /// <summary>
    /// AIO metrics repository.
    /// </summary>
    public interface IMetricsRepository
    {
        StoredEvent GetTopItem();

        StoredEvent PopTopItem();

        bool AddItem(string item);

        bool UpdateItem(string key, string content);

        bool RemoveItem(string id);
    }
}
