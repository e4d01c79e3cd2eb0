/*
 * Groups one group's info with two member collections, members and owners, both typed
 * IMsGraphGroupMember.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public class MSGraphGroupDetailedInfo
    {
        public IMsGraphGroup GroupInfo { get; set; }

        public IMsGraphGroupMember GroupMembers { get; set; }

        public IMsGraphGroupMember GraphOwners { get; set; }

    }
}
