/*
 * A detail text row attached to one UserActionLogs entry through UserActionLogId and its
 * navigation.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class UserActionLogDetails
    {
        public int Id { get; set; }
        public int UserActionLogId { get; set; }
        public string Details { get; set; }

        public virtual UserActionLogs UserActionLogs { get; set; }
    }
}
