/*
 * Rejects a delete command whose template id or tenant id is zero. It also defines the exception
 * the delete handler throws when the template still has active provisioning requests.
 */
using System;
using FluentValidation;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate
{
    public class DeleteResourceTemplateCommandValidator : AbstractValidator<DeleteResourceTemplateCommand>
    {
        public DeleteResourceTemplateCommandValidator()
        {
            RuleFor(x => x.ResourceTemplateId).NotEqual(0);
            RuleFor(x => x.TenantId).NotEqual(0);
        }
    }

    public class ExistingActiveRequestException : Exception
    {
        public ExistingActiveRequestException():base("Unable to delete template: There are active provisioning requests based on this template")
        {
            
        }
    }
}
