/*
 * Progress record naming a group, a source user and a destination user, with a destination count,
 * the role added, success and info flags, an error message, and total and current group counters.
 */
namespace MivaVex.SecurityManager.Base.SignalR.DataTypes
{
    public class CopyMembershipsFromUserProgress
    {
        public string GroupName { get; set; }

        public string SourceUserName { get; set; }

        public int DestinationUsersNumber { get; set; }

        public string DestinationUserName { get; set; }

        public string AddedRole { get; set; }

        public bool IsSuccess { get; set; }

        public bool IsInfo { get; set; }

        public string ErrorMessage { get; set; }

        public int GroupNumber { get; set; }

        public int CurrentGroupNumber { get; set; }
    }
}
