/*
 * Entity record whose base Id and DisplayName hold a group's id and name, with the site id and
 * site display name added alongside.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class DeleteSharePointGroupDTO : EntityDTO
    {
        public int SiteId { get; set; }
        public string SiteDisplayName { get; set; }

        public DeleteSharePointGroupDTO(int groupId, string groupDisplayName, int index, int siteId, string siteDisplayName) : base(groupId, groupDisplayName, index)
        {
            SiteId = siteId;
            SiteDisplayName = siteDisplayName;
        }
    }
}
