using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies
{
    /// <summary>
    /// GroupOwnersPolicyOptions as the settings page edits them.
    /// </summary>
    [TypeScript]
    public class GroupOwnersPolicyOptionsDTO : PolicyOptionsDTO
    {
        public int NumberOfOwners { get; set; }
    }
}
