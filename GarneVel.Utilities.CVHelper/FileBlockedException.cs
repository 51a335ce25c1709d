using System;

namespace GarneVel.Utilities.CVHelper
{
    /// <summary>A file of a package failed the code validation, so its package must not run.</summary>
    public class FileBlockedException : Exception
    {
        public FileBlockedException(string file, string reason) : base($"{file} is blocked: {reason}")
        {
        }
    }
}
