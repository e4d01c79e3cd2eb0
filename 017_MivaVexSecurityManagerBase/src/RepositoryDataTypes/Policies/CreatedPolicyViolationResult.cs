/*
 * Pairs a resource ID with a policy violation ID; it holds no logic.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class CreatedPolicyViolationResult
    {
        public int ResourceId { get; set; }
        public int PolicyViolationId { get; set; }
    }
}
