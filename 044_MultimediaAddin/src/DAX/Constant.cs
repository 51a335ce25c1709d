/*
 * Holds a class identifier string and five negative integer codes as compile-time constants, one
 * per named exception condition, for callers to compare against.
 */
namespace DAX
{
    public class Constant
    {
        public const string ClassId = @"20532D01-15BE-4BB9-A727-CA34555D881C";

        public const int DolbyDemoLockedExceptionCode = -2003199591;

        public const int DolbyNotAvailableExceptionCode = -2003199592;

        public const int DolbyTuningDataMissingExceptionCode = -2003199593;

        public const int DolbyTuningDataInvalidExceptionCode = -2003199594;

        public const int DolbyDTTLockedExceptionCode = -2003199595;
    }
}
