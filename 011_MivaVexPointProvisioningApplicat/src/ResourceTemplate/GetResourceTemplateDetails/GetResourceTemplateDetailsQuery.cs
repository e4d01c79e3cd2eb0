/*
 * Asks for the details of one template. PrepareResourceObject decides whether the result also
 * carries an object prepared for CurrentUserId.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails
{
    public class GetResourceTemplateDetailsQuery : IProvisioningQuery<ResourceTemplateDetailsDto>
    {
        public GetResourceTemplateDetailsQuery(int templateId, int currentUserId, bool prepareResourceObject)
        {
            TemplateId = templateId;
            CurrentUserId = currentUserId;
            PrepareResourceObject = prepareResourceObject;
        }

        public int TemplateId { get;  }
        
        public int CurrentUserId { get; }
        
        public bool PrepareResourceObject { get; }
    }
}
