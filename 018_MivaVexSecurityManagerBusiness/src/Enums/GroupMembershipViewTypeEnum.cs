/*
 * Three ways to display group members; HideMembers is 0 and so is the default.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum GroupMembershipViewTypeEnum
    {
        HideMembers = 0,
        FlatStructure = 1,
        HierarchicalStructure = 2
    }
}
