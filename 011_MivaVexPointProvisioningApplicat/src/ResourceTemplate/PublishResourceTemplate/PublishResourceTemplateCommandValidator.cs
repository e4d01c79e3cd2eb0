/*
 * Rejects a publish command with a zero tenant id, an empty name or description, or null
 * properties. The name and description failures have their own messages.
 */
using FluentValidation;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate
{
    public class PublishResourceTemplateCommandValidator : AbstractValidator<PublishResourceTemplateCommand>
    {
        public PublishResourceTemplateCommandValidator()
        {
            RuleFor(x => x.TenantId).NotEqual(0);
            RuleFor(x => x.Name).NotEmpty().WithMessage("Must specify a name");
            RuleFor(x => x.Description).NotEmpty().WithMessage("Must specify a description");
            RuleFor(x => x.Properties).NotNull();
        }
    }
}
