/*
 * Flat principal record with a string ID, an optional PrincipalSPGuid, names, type ID, email, an
 * external flag and an optional site ID.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class EnsurePrincipalTableTypeDTO
    {
        public string Id { get; set; }
        public Guid? PrincipalSPGuid { get; set; }
        public string Name { get; set; }
        public int PrincipalTypeID { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool ExternalUser { get; set; }
        public int? SiteId { get; set; }
    }
}
