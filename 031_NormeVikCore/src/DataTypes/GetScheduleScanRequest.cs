namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Request to get a scheduled scan
    /// </summary>
    public class GetScheduleScanRequest : ScheduleScanBaseRequest
    {
    }
}
