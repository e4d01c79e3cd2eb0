/*
 * Holds one administrator entry for a site. It keeps default reference equality, so identical
 * entries stay distinct in sets.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class AdministratorDetails
    {
        public int ParentPrincipalId { get; set; }

        public int PrincipalId { get; set; }

        public string Name { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }
    }
}
