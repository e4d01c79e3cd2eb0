/*
 * Input describing a new policy violation by numeric type, options JSON and the affected resource.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class NewPolicyViolationEntry
    {
        public int Type { get; set; }
        public string PolicyOptionsJson { get; set; }
        public int ResourceId { get; set; } //Site/Group Id
        /// <summary>
        /// Type and ResourceType are plain ints, so no enum range is checked here.
        /// </summary>
        public int ResourceType{ get; set; }
    }
}
