using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A principal found by Azure AD object id or by name, with the times to store for it; unset
    /// fields are null.
    /// </summary>
    public class SimplePrincipalTypeDTO
    {
        public Guid? Id { get; set; }
        public string Name { get; set; }
        public DateTime? LastLoggedIn { get; set; }
        public DateTime? LastOneDriveSynced { get; set; }
    }
}
