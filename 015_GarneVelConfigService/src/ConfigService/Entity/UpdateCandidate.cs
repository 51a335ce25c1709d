/*
 * One update candidate's version, filter text, rollout percent and picked flag, stored in the
 * choice cache JSON.
 */
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class UpdateCandidate : Serialization<UpdateCandidate>
    {
        public string Version { get; set; }
        public string Filter { get; set; }
        public float? Percent { get; set; }
        public bool Picked { get; set; }
    }
}
