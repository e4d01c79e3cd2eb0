/*
 * Carries one approval stage as submitted for a policy, plus FluentValidation rules that reject a
 * stage with no name or with no approver requirements.
 */
using System.Collections.Generic;
using FluentValidation;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies
{
    public class ApprovalStageDefinitionDto
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<ApproverRequirementDto> ApproverRequirements { get; set; }
    }

    internal class ApprovalStageValidator : AbstractValidator<ApprovalStageDefinitionDto>
    {
        public ApprovalStageValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage("Must specify a name for the stage");
            // NotEmpty fails on a null list as well as on a list with no entries.
            RuleFor(x => x.ApproverRequirements).NotEmpty().WithMessage("Must specify required approvers");
        }
    }

}
