/*
 * Contract for one policy's violation lifecycle: detecting new violations, processing an active
 * one and completing it. Each step returns a sequence of email requests to the caller.
 */
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyManager
    {
        Task<IEnumerable<EmailRequestDTO>> DetectNewPolicyViolations(HashSet<int> targetResourceIds,
            HashSet<int> activeOrIgnoredPolicyResourceIds);

        Task<IEnumerable<EmailRequestDTO>> ProcessPolicyViolation(PolicyViolationInfo activePolicyViolation);

        /// <summary>
        /// completedByUserId is nullable, so completion can be recorded without a user, and the
        /// compliance check is on unless the caller passes false.
        /// </summary>
        Task<IEnumerable<EmailRequestDTO>> CompletePolicyViolation(int? completedByUserId,
            PolicyViolationInfo policyViolation, string comment, bool checkIfPolicyIsCompliant = true);
    }
}
