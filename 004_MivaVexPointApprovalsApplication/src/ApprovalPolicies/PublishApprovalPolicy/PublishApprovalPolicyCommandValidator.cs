/*
 * Rejects a publish command whose tenant id is 0, whose name is empty, or which lists no stages,
 * and checks every listed stage with ApprovalStageValidator.
 */
using FluentValidation;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy
{
    public class PublishApprovalPolicyCommandValidator : AbstractValidator<PublishApprovalPolicyCommand>
    {
        public PublishApprovalPolicyCommandValidator()
        {
            RuleFor(x => x.TenantId).NotEqual(0);
            RuleFor(x => x.Name).NotEmpty().WithMessage("Must specify a name");
            RuleFor(x => x.StageDefinitions).NotEmpty().WithMessage("Must specify stages for the policy");
            RuleForEach(x => x.StageDefinitions).SetValidator(new ApprovalStageValidator());
        }
    }
}
