/*
 * Entity record with an object display name and a site id and name, all set by the constructor.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class RemoveUserFromLinkDTO : EntityDTO
    {
        /// <summary>
        /// PrincipalId and PrincipalName are separate from the base Id and DisplayName and stay 0
        /// and null unless a caller assigns them.
        /// </summary>
        public int PrincipalId { get; set; }
        public string PrincipalName { get; set; }
        public string SpObjectDisplayName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }

        public RemoveUserFromLinkDTO(int id, string displayName, int index, string spObjectDisplayName, int siteId, string siteName) : base(id, displayName, index)
        {
            SpObjectDisplayName = spObjectDisplayName;
            SiteId = siteId;
            SiteName = siteName;
        }
    }
}
