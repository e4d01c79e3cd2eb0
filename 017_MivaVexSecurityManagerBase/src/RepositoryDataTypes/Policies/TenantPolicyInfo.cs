using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    /// <summary>
    /// A stored policy of a tenant with its type-specific settings left as the stored JSON text.
    /// </summary>
    public class TenantPolicyInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public PolicyTypeEnum Type { get; set; }
        public bool IsEnabled { get; set; }
        public string TypeSpecificProperties { get; set; }
    }
}
