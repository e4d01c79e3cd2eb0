/*
 * Checks PublishApprovalPolicyCommandValidator with small commands. The stage helper builds a
 * named stage holding the given approver requirements. The isValid helper wraps the stages into a
 * command and returns only the validation result. One valid policy comes first, and each later
 * case breaks a single rule.
 */
using System.Linq;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class PublishApprovalPolicyCommandValidatorTests
    {
        private static ApprovalStageDefinitionDto stage(string name, params ApproverRequirementDto[] approvers) =>
            new ApprovalStageDefinitionDto { Name = name, ApproverRequirements = approvers.ToList() };

        /// <summary>
        /// The other arguments are fixed at null, an empty string and an empty array, so only the
        /// tenant, name and stages differ between cases.
        /// </summary>
        private static bool isValid(int tenantId, string name, params ApprovalStageDefinitionDto[] stages) =>
            new PublishApprovalPolicyCommandValidator()
                .Validate(new PublishApprovalPolicyCommand(tenantId, null, name, "", stages, new string[0])).IsValid;

        [Fact]
        public void APolicyNeedsATenantANameAndNamedStagesWithApprovers()
        {
            var admin = new ApproverRequirementDto { Type = 2 };

            Assert.True(isValid(1, "Admin approval", stage("Stage 1", admin)));

            // The failing cases, in order, are an empty policy name, no stages at all, an unnamed
            // stage, a stage with no approvers, and tenant id 0.
            Assert.False(isValid(1, "", stage("Stage 1", admin)));
            Assert.False(isValid(1, "Admin approval"));
            Assert.False(isValid(1, "Admin approval", stage("", admin)));
            Assert.False(isValid(1, "Admin approval", stage("Stage 1")));
            Assert.False(isValid(0, "Admin approval", stage("Stage 1", admin)));
        }
    }
}
