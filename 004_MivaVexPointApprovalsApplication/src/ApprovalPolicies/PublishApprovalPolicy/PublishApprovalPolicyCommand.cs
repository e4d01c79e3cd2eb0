/*
 * Packages a request to publish an approval policy for a tenant into a command whose result is an
 * int. The constructor copies the supplied stage and applies-to sequences into new lists, so later
 * changes to the caller's collections do not alter the command's lists. The elements themselves
 * are still the same objects.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Approvals.Application.Configuration;
using IApprovalsCommand = MivaVex.Point.Approvals.Application.Configuration.IApprovalsCommand;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy
{
    public class PublishApprovalPolicyCommand : CommandBase<int>, MivaVex.Point.Approvals.Application.Configuration.IApprovalsCommand<int>
    {
        public int TenantId { get; }
        public int? PolicyId { get; }
        public string Name { get; }
        public string Description { get; }
        public List<ApprovalStageDefinitionDto> StageDefinitions { get; }
        public List<string> AppliesTo { get; set; }

        public PublishApprovalPolicyCommand(
            int tenantId,
            int? policyId,
            string name,
            string description,
            IEnumerable<ApprovalStageDefinitionDto> stageDefinitions,
            IEnumerable<string> appliesTo)
        {
            TenantId = tenantId;
            PolicyId = policyId;
            Name = name;
            Description = description;
            // ToList enumerates the sequence once, here; a null argument throws
            // ArgumentNullException, so callers must pass an empty sequence rather than null.
            StageDefinitions = stageDefinitions.ToList();
            AppliesTo = appliesTo.ToList();
        }
    }
}
