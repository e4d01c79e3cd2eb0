/*
 * Holds the identifiers every resource provision request needs: the tenant, the requesting user
 * and the template to provision from. It is abstract, so each resource type adds its own fields in
 * a subclass. The int result is the new provision request's id.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest
{
    public abstract class SubmitResourceProvisionRequestCommand : CommandBase<int>, IProvisioningCommand<int>
    {
        public int TenantId { get; }
        
        public int RequesterId { get; }
        
        public int TemplateId { get; }

        protected SubmitResourceProvisionRequestCommand(int tenantId, int requesterId, int templateId) 
        {
            TenantId = tenantId;
            RequesterId = requesterId;
            TemplateId = templateId;
        }
    }
}
