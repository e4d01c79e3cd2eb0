/*
 * Settable shape of a SharePoint object node: name, URL, object type, a root-web flag and a
 * unique-role-assignment flag.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface ISharePointObjectNode
    {
        string Name { get; set; }
        string Url { get; set; }
        SharePointObjectTypeEnum SharePointObjectTypeID { get; set; }
        bool IsRootWeb { get; set; }

        bool HasUniqueRoleAssignments { get; set; }
    }
}
