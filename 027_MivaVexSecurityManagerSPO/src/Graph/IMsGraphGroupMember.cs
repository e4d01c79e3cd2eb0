/*
 * Member of a Graph group: user, group or service principal, with account state and an owner flag.
 */
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IMsGraphGroupMember
    {
        string DisplayName { get; set; }
        bool AccountEnabled { get; set; }
        string Id { get; set; }
        string Mail { get; set; }
        MsGraphGroupMemberTypeEnum Type { get; set; }
        string UserPrincipalName { get; set; }
        bool IsOwner { get; set; }
    }
}
