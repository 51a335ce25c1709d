using System;

namespace NormeVik.Core.Wrapper.Interfaces
{
    /// <summary>
    /// Wrapper for csharp native DateTime class.
    /// </summary>
    public interface IDateTimeWrapper
    {
        /// <summary>
        /// Gets the current date local to the computer
        /// </summary>
        DateTime Now { get; }
    }
}
