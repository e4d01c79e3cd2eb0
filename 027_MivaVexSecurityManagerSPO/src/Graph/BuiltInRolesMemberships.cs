/*
 * Holds two flags for whether a user holds the global admin or SharePoint admin built-in roles.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public class BuiltInRolesMemberships
    {
        public bool IsGlobalAdmin { get; set; }

        public bool IsSharePointAdmin { get; set; }
    }
}
