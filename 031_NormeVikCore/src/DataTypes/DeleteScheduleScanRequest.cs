/*
 * Request to delete a scheduled scan; it needs only the inherited required schedule type.
 */
namespace NormeVik.Core.DataTypes
{
    public class DeleteScheduleScanRequest : ScheduleScanBaseRequest
    {
    }
}
