namespace Evritra.VantageService.Utilities.Contract
{
    /// <summary>
    /// Kind of a Response. The parts spell some kinds several ways; those spellings share a value.
    /// </summary>
    public enum ResponseType
    {
        Response = 0,
        Result = 0,
        Contract = 0,
        Json = 1,
        Raw = 2,
        Invoked = 3,
        Sync = 4,
        Success = 5,
        success = 5,
        Failure = 6,
        Error = 6,
        Single = 7,
        ACK = 8,
        Forground = 9,
        Html = 10,
        Progress = 11,
        progress = 11,
        IntermediateResult = 11,
        Action = 12,
        setting = 13,
    }
}
