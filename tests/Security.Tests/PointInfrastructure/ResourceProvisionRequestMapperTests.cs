/*
 * Builds a failed Microsoft Teams provisioning request, maps it onto a ProvisioningRequest row and
 * back, and checks that the ids, the state and the team with its single owner survive while the
 * stored error message is cut short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.PointInfrastructure
{
    public class ResourceProvisionRequestMapperTests
    {
        [Fact]
        public void ARequestComesBackFromItsRowWithItsTeam()
        {
            var owner = Guid.NewGuid();
            var team = new MicrosoftTeam("Team A", "standard", "For A", true, false,
                new List<MicrosoftTeamMember> { new MicrosoftTeamMember(owner, new List<string> { "owner" }) });
            var request = new ResourceProvisionRequest(ResourceProvisionRequestId.Of(9), 1, 7, 3, ResourceProvisionTypeEnum.MicrosoftTeam, team);
            // Provisioning starts before the failure is recorded, and the round trip then expects
            // the Fail state.
            request.StartProvisioning();
            // A 3000-character message, longer than the 2048 characters the row is expected to
            // keep.
            request.FailedRequest(new string('x', 3000));
            var mapper = new ResourceProvisionRequestMapper(PointRows.UnitOfWork());

            var row = new ProvisioningRequest();
            mapper.MapToEfDto(request, row);
            var loaded = mapper.MapToDomainEntity(row);

            Assert.Equal(2048, row.ErrorMsg.Length);
            Assert.Equal((9, 7, 3, ResourceProvisionStateEnum.Fail), (loaded.Id.Value, loaded.RequesterId, loaded.TemplateId.Value, loaded.State));
            var loadedTeam = Assert.IsType<MicrosoftTeam>(loaded.ProvisionObject);
            Assert.Equal(("Team A", "standard", true), (loadedTeam.Name, loadedTeam.TemplateId, loadedTeam.IsPrivate));
            // A random owner Guid shows the member list is rebuilt from the row rather than left
            // at a default.
            Assert.Equal(owner, loadedTeam.Members.Single().UserId);
        }
    }
}
