using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// One principal's membership in a group; a principal may be member and owner at once.
    /// </summary>
    public class UnifiedGroupMembershipInfo
    {
        public int GroupId { get; set; }
        public int PrincipalId { get; set; }
        public Guid UserGuid { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public bool IsMember { get; set; }
        public bool IsOwner { get; set; }
        public bool IsExternalUser { get; set; }
        public bool? AccountEnabled { get; set; }
        public bool? IsDeleted { get; set; }
    }
}
