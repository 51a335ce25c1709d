/*
 * Pairs a cached event's fixed key with its text, which retry updates rewrite.
 */
namespace GarneVel.Features.Metrics.Models
{
    public sealed class StoredEvent
    {
        public StoredEvent(string id, string data)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; }
        
        public string Data { get; set; }
    }
}
