/*
 * Describes one default permission level of a site: its title, site id, SPID, a 64-bit base
 * permissions value and a permission type id.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class DefaultPermissionLevel
    {
        public string Title { get; set; }
        public int SiteId { get; set; }
        public int SPID { get; set; }
        public long BasePermissionsID { get; set; }
        public int PermissionTypeID { get; set; }
    }
}
