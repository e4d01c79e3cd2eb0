/*
 * Teams-specific part of the generic submit handler. The base class receives the request and
 * template repositories, while this class supplies the MicrosoftTeam provision type and builds the
 * provision object. It copies the command's fields into a MicrosoftTeamUserInput, then has
 * IProvisionObjectFactory turn that input and the template into the provision object.
 */
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest.MicrosoftTeams
{
    internal class SubmitTeamsProvisionRequestCommandHandler : SubmitResourceProvisionRequestCommandHandler
        <SubmitTeamsProvisionRequestCommand>
    {
        /// <summary>
        /// Factory that turns the user input and template into the team provision object.
        /// </summary>
        private readonly IProvisionObjectFactory _provisionObjectFactory;

        public SubmitTeamsProvisionRequestCommandHandler(IResourceProvisionRequestRepository resourceProvisionRequestRepository, IResourceTemplateRepository resourceTemplateRepository, IProvisionObjectFactory provisionObjectFactory) 
            : base(resourceProvisionRequestRepository, resourceTemplateRepository)
        {
            _provisionObjectFactory = provisionObjectFactory;
        }

        public override ResourceProvisionTypeEnum ProvisionType => ResourceProvisionTypeEnum.MicrosoftTeam;

        /// <summary>
        /// The template type is fully qualified because ResourceTemplate is also the name of an
        /// application namespace.
        /// </summary>
        public override async Task<ProvisionObjectBase> GenerateProvisionObject(
            SubmitTeamsProvisionRequestCommand command, MivaVex.Point.Provisioning.Domain.ResourceTemplates.ResourceTemplate template)
        {
            // The argument order must match the MicrosoftTeamUserInput constructor: tenant,
            // requester, template, privacy, display name, description, owners and members.
            var userInput = new MicrosoftTeamUserInput(command.TenantId, command.RequesterId, 
                command.TemplateId, command.IsPrivate, command.DisplayName, command.Description, 
                command.Owners, command.Members);
            return await _provisionObjectFactory.GenerateMicrosoftTeam(userInput, template);
        }
    }
}
