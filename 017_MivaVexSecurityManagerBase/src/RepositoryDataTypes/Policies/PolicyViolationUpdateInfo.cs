/*
 * Holds a single TaskStatusEnum value for updating a policy violation.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class PolicyViolationUpdateInfo
    {
        public TaskStatusEnum Status { get; set; }
    }
}
