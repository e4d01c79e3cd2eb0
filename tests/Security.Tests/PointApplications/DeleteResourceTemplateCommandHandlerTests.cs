/*
 * Publishes a Teams template into a TemplateStore, then runs the delete handler against it with an
 * ActiveRequests query that flags which template ids have active requests. A delete under another
 * tenant is treated as a missing resource. A delete while a request is active is refused and
 * leaves the template stored, and once no request is active the template is removed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using Security.Tests.PointDomain;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class DeleteResourceTemplateCommandHandlerTests
    {
        // The read side (part 013) queries SQL Server; this one knows which templates have active requests.
        private class ActiveRequests : IResourceProvisioningRequestQueries
        {
            /// <summary>
            /// Template ids that count as having an active request. The test fills and clears this
            /// set between calls.
            /// </summary>
            public readonly HashSet<int> Templates = new HashSet<int>();
            public Task<bool> HasActiveProvisioningRequests(int templateId) => Task.FromResult(Templates.Contains(templateId));
            /// <summary>
            /// The remaining members throw, so any call beyond HasActiveProvisioningRequests fails
            /// the test.
            /// </summary>
            public Task<ResourceProvisionRequestDetailsDto> GetProvisionRequestDetails(int requestId) => throw new NotSupportedException();
            public Task<IEnumerable<ProvisioningRequestDto>> GetProvisioningRequests(int tenantId) => throw new NotSupportedException();
            public Task<int> GetProvisioningRequestsCount(int tenantId, ResourceProvisionTypeEnum? resourceType, ResourceProvisionStateEnum? state) => throw new NotSupportedException();
            public Task<bool> HasActiveTeamRequestWithMailNickname(int tenantId, string mailNickname) => throw new NotSupportedException();
        }

        [Fact]
        public async Task ATemplateIsDeletedByItsTenantOnceNoRequestUsesIt()
        {
            var store = new TemplateStore();
            // The publish handler returns the new id from TemplateStore, which is 501 on a fresh
            // store.
            var id = await new PublishResourceTemplateCommandHandler(store, new PropertyBagFactory()).Handle(
                new PublishResourceTemplateCommand(null, 1, "Team", "For teams", 2, null, ResourceProvisionTypeEnum.MicrosoftTeam,
                    ResourceTemplateTests.TeamsProperties(), new int[0], null, null, 4), default);
            // Collection-initializer syntax adds id to the readonly set rather than replacing it.
            var active = new ActiveRequests { Templates = { id } };
            var handler = new DeleteResourceTemplateCommandHandler(store, active);

            // A delete command carrying 2 instead of 1 is answered as if the template did not
            // exist.
            await Assert.ThrowsAsync<ResourceMissingException>(() => handler.Handle(new DeleteResourceTemplateCommand(2, id), default));
            // The right tenant is still refused while the id is in the active set.
            await Assert.ThrowsAsync<ExistingActiveRequestException>(() => handler.Handle(new DeleteResourceTemplateCommand(1, id), default));
            Assert.True(store.Items.ContainsKey(id));

            // Clearing the set lets the same delete succeed.
            active.Templates.Clear();
            await handler.Handle(new DeleteResourceTemplateCommand(1, id), default);

            Assert.False(store.Items.ContainsKey(id));
        }
    }
}
