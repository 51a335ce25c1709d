namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Holds No and Yes, the same strings as YesNoType's XML names.
    /// </summary>
    internal static class PwdOnStandbyResumString
    {
        public const string No = @"No";
        public const string Yes = @"Yes";
    }
}
