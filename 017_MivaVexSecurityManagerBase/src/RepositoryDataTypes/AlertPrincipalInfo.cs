/*
 * Adds an alert id to the principal data that PrincipalInfo already carries.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    public class AlertPrincipalInfo : PrincipalInfo
    {
        public int AlertId { get; set; }
    }
}
