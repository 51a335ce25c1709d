/*
 * GPU switching modes with explicit numeric values.
 */
using System.Xml.Serialization;

namespace SelveZo.PayloadTypes
{
    /// <summary>
    /// Gpu Mode State
    /// </summary>
    public enum GPUModeStatus
    {
        /// <summary>
        /// Unknown is -1, so the default value 0 means HybirdMode.
        /// </summary>
        UnKnown = -1,
        HybirdMode = 0,
        IGPUOnlyMode = 1,
        AutoMode = 2,
        DGPUMode = 3
    }
}
