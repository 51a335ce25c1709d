/*
 * Carries four independent integer time values; nothing here keeps the total and the parts
 * consistent with each other.
 */
namespace NormeVik.Core.Models
{
    public class EstimatedTimeModel
    {
        public int TotalMilliseconds { get; set; }
        public int Seconds { get; set; }
        public int Minutes { get; set; }
        public int Hours { get; set; }

    }
}
