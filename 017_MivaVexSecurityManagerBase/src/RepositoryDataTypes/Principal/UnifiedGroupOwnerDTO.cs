/*
 * One owner of a group: the group ID and name plus the owner principal's ID, names, email, GUID,
 * and enabled and deleted flags.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UnifiedGroupOwnerDTO 
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int PrincipalId { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Not nullable here, unlike SharePointID in SiteAdminsDTO.
        /// </summary>
        public Guid SharePointId { get; set; }
        public bool? AccountEnabled { get; set; }
        public bool? IsDeleted { get; set; }
    }
}
