using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A principal that collaborates on the sites a user may see.
    /// </summary>
    public class CollaboratorInfo : PrincipalInfo
    {
    }
}
