/*
 * Contract for an asynchronous yes-or-no check of whether the app applies.
 */
using GarneVel.Utilities;
using System.Threading.Tasks;

namespace GarneVel.Applicable
{
    public interface IAppApplicableDetector
    {
        Task<bool> IsApplicableAsync();

    }
}
