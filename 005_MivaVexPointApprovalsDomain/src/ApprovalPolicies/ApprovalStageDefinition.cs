/*
 * Defines one stage of an approval policy: a name, an optional description and a non-empty list of
 * approver requirements, identified by a typed int id. ApprovalPolicy creates stages through
 * DefineNewStage and changes them through RedefineStage. Each method here validates its input
 * before replacing any state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{
    /// <summary>
    /// Typed int id for a stage, built only through Of.
    /// </summary>
    public class ApprovalStageDefinitionId : TypedIdValueBase<int>
    {
        private ApprovalStageDefinitionId(int value) : base(value)
        {
        }

        public static ApprovalStageDefinitionId Of(int id)
        {
            return new ApprovalStageDefinitionId(id);
        }
    }

    public sealed class ApprovalStageDefinition : Entity, IApprovalStageDefinition
    {
        public ApprovalStageDefinitionId Id { get; }
        public string Name { get; private set; }
        public string? Description { get; private set; }

        public IReadOnlyCollection<ApproverRequirement> Approvers => _approvers;
        private List<ApproverRequirement> _approvers;

        public ApprovalStageDefinition(ApprovalStageDefinitionId id, string name, string? description,
            IEnumerable<ApproverRequirement> approvers)
        {
            Id = id;

            // The constructor rejects only null or empty names, while Describe also rejects
            // whitespace-only ones. A name made of spaces therefore passes here but fails in
            // Describe.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Approval stage name not supplied");
            }

            // The approvers are copied into a new list, so later changes to the caller's
            // collection do not reach the stage. An empty list throws.
            var appv = approvers.ToList();
            if (appv == null || !appv.Any())
                throw new ApprovalDomainException("Aproval stage cannot exist without approves");

            Name = name;
            Description = description;
            _approvers = appv;
        }

        public void UpdateApprovers(IEnumerable<ApproverRequirement> approvers)
        {
            // Null or empty input throws and leaves the previous approvers in place.
            var appv = approvers?.ToList();
            if (appv == null || !appv.Any())
                throw new ApprovalDomainException("Aproval stage cannot exist without approves");
            _approvers = appv.ToList();
        }

        public void Describe(string name, string? description)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("An approval policy must have a name specified");
            }

            Name = name;
            Description = description;
        }

        /// <summary>
        /// Identity rests on Id alone.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }
    }
}
