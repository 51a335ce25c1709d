/*
 * Detector that reports the app as applicable in every case, completing at once with true.
 */
using System;
using System.Threading.Tasks;

namespace GarneVel.Applicable
{
    public class DefaultAppApplicableDetector : IAppApplicableDetector
    {
        public async Task<bool> IsApplicableAsync()
        {
            return await Task.FromResult(true);
        }
    }
}
