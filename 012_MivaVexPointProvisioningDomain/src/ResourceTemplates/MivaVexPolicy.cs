/*
 * Value object that refers to a policy by its integer id, with an optional policy type.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class MivaVexPolicy: ValueObject
    {

        public int PolicyId { get; }
        public MivaVexPolicyType PolicyType { get; }

        public MivaVexPolicy(int policyId, MivaVexPolicyType policyType): this(policyId)
        {
            this.PolicyType = policyType;
        }

        public MivaVexPolicy(int policyId)
        {
            PolicyId = policyId;
        }

        /// <summary>
        /// Equality uses PolicyId alone, so two policies with the same id but different PolicyType
        /// compare equal. The one-argument constructor leaves PolicyType at its default.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return PolicyId;
        }
    }
}
