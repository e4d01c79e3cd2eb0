/*
 * Kinds of group member: user, group or service principal (0 to 2).
 */
namespace MivaVex.SecurityManager.SPO.Enums
{
    public enum MsGraphGroupMemberTypeEnum
    {
        User,
        Group,
        ServicePrincipal
    }
}
