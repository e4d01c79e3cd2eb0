/*
 * Checks that ProvisionResourceCommandHandler writes the result of provisioning back onto the
 * stored request. A stub IResourceProvisionService either returns a fixed Guid or throws a chosen
 * exception. Two requests on which StartProvisioning has run are sent through the handler against
 * one ProvisionRequestStore. The success is expected to end Completed. The failure is expected to
 * end Fail, with the exception message as ErrorMsg and an update line in the store's log.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class ProvisionResourceCommandHandlerTests
    {
        // Part 013 creates the team through Microsoft Graph; this one succeeds or fails as told.
        private class Provisioner : IResourceProvisionService
        {
            /// <summary>
            /// When Failure is null, ProvisionResource returns Created in a completed task. When it
            /// is set, the expression throws it at the call itself rather than returning a faulted
            /// task.
            /// </summary>
            public Exception Failure;
            public readonly Guid Created = Guid.NewGuid();
            public Task<Guid> ProvisionResource(ResourceProvisionRequest provisionRequest) =>
                Failure == null ? Task.FromResult(Created) : throw Failure;
        }

        private static int addProvisioning(ProvisionRequestStore store)
        {
            var team = new MicrosoftTeam("Team A", "standard", "For A", true, false,
                new List<MicrosoftTeamMember> { new MicrosoftTeamMember(Guid.NewGuid(), new List<string> { "owner" }) });
            // Ids come from the store, so the two requests added in one test get their own
            // entries. StartProvisioning runs before the add, so the handler receives a request
            // already moved out of its initial state.
            var request = new ResourceProvisionRequest(store.GenerateNewProvisionRequestId(), 1, 7, 3, ResourceProvisionTypeEnum.MicrosoftTeam, team);
            request.StartProvisioning();
            store.AddProvisionRequest(request);
            return request.Id.Value;
        }

        /// <summary>
        /// The handler is called through the MediatR IRequestHandler&lt;ProvisionResourceCommand,
        /// Unit&gt; interface, and the returned task is left for the caller to await.
        /// </summary>
        private static Task run(ProvisionRequestStore store, Provisioner provisioner, int id) =>
            ((IRequestHandler<ProvisionResourceCommand, Unit>) new ProvisionResourceCommandHandler(provisioner, store))
            .Handle(new ProvisionResourceCommand(id), default);

        [Fact]
        public async Task TheOutcomeOfProvisioningIsSavedOnTheRequest()
        {
            var store = new ProvisionRequestStore();
            var done = addProvisioning(store);
            var failed = addProvisioning(store);

            // Each run gets a fresh Provisioner. The second one throws, yet the await is expected
            // to complete, so the handler must record the failure on the request instead of
            // letting the exception escape.
            await run(store, new Provisioner(), done);
            await run(store, new Provisioner { Failure = new InvalidOperationException("Graph refused") }, failed);

            Assert.Equal(ResourceProvisionStateEnum.Completed, store.Items[done].State);
            Assert.Equal(ResourceProvisionStateEnum.Fail, store.Items[failed].State);
            Assert.Equal("Graph refused", store.Items[failed].ErrorMsg);
            // The log line joins the request id and the new state, so for a request with id 2 it
            // would read "Update 2 Fail".
            Assert.Contains($"Update {failed} Fail", store.Log);
        }
    }
}
