/*
 * Checks SubmitTeamsProvisionRequestCommandHandler on test stores. A Teams template for tenant 1
 * is first published through PublishResourceTemplateCommandHandler. Submissions are then sent
 * whose team object comes from a stub IProvisionObjectFactory that ignores its input. Submissions
 * from another tenant, or for a template id that does not match, must throw ArgumentException and
 * leave the request store empty. A valid one is added as New and then updated to ApprovalPending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest.MicrosoftTeams;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using Security.Tests.PointDomain;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class SubmitTeamsProvisionRequestCommandHandlerTests
    {
        // Part 013 merges the template's members with the user's input; this one takes the owners given.
        private class Teams : IProvisionObjectFactory
        {
            /// <summary>
            /// Both parameters are ignored, so the name "Team A" asserted at the end comes from
            /// here, not from the command's team name.
            /// </summary>
            public Task<MicrosoftTeam> GenerateMicrosoftTeam(MicrosoftTeamUserInput userInput, ResourceTemplate template) =>
                Task.FromResult(new MicrosoftTeam("Team A", "standard", "For A", true, false,
                    new List<MicrosoftTeamMember> { new MicrosoftTeamMember(Guid.NewGuid(), new List<string> { "owner" }) }));
        }

        [Fact]
        public async Task ARequestNeedsATemplateOfItsTenantAndThenAwaitsApproval()
        {
            var templates = new TemplateStore();
            var requests = new ProvisionRequestStore();
            // The template goes through the real publish handler, so the request handler later
            // finds it in the same store by the returned id.
            var templateId = await new PublishResourceTemplateCommandHandler(templates, new PropertyBagFactory()).Handle(
                new PublishResourceTemplateCommand(null, 1, "Team", "For teams", 2, null, ResourceProvisionTypeEnum.MicrosoftTeam,
                    ResourceTemplateTests.TeamsProperties(), new int[0], null, null, 4), default);
            var handler = new SubmitTeamsProvisionRequestCommandHandler(requests, templates, new Teams());
            // This local function varies only the tenant and the template id. Requester 7, the
            // team name and description, and the empty owner and member lists stay fixed.
            SubmitTeamsProvisionRequestCommand submit(int tenantId, int template) =>
                new SubmitTeamsProvisionRequestCommand(tenantId, 7, template, true, "Team A", "For A", new List<Guid>(), new List<Guid>());

            // Tenant 2 asks for tenant 1's template, and 999 is expected not to match the one
            // published template. Both cases are refused with the same exception type.
            await Assert.ThrowsAsync<ArgumentException>(() => handler.Handle(submit(2, templateId), default));
            await Assert.ThrowsAsync<ArgumentException>(() => handler.Handle(submit(1, 999), default));
            Assert.Empty(requests.Items);

            var id = await handler.Handle(submit(1, templateId), default);

            // An accepted request is expected to cause two store writes: the add in state New,
            // then an update to ApprovalPending.
            Assert.Equal(new[] { $"Add {id} New", $"Update {id} ApprovalPending" }, requests.Log);
            Assert.Equal(templateId, requests.Items[id].TemplateId);
            Assert.Equal("Team A", requests.Items[id].ProvisionObject.Name);
        }
    }
}
