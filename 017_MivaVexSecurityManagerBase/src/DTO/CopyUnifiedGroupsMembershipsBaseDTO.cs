/*
 * One membership-copy item: the group's string id and name, the destination user's id and name,
 * and whether the source user owns the group.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class CopyUnifiedGroupsMembershipsBaseDTO
    {
        public bool SourceUserIsOwner { get; set; }

        public string GroupID { get; set; }

        public string GroupName { get; set; }

        public string DestinationUserID { get; set; }

        public string DestinationUserName { get; set; }
    }
}
