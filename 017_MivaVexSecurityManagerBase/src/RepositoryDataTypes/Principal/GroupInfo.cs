/*
 * Describes a group principal on one site by ID, display and login names, and site ID.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class GroupInfo
    {
        public int PrincipalId { get; set; }
        public string DisplayName { get; set; }
        public string LoginName { get; set; }
        public int SiteId { get; set; }
        /// <summary>
        /// Nullable, so a group may have no sharing-link kind.
        /// </summary>
        public int? GroupSharingLinkKindId { get; set; }
    }
}
