/*
 * Checks PublishResourceTemplateCommandValidator one case per row. The isValid helper builds a
 * new-template command from a tenant id, a name, a description and a flag that picks either the
 * full Teams property list or null. It returns whether validation passes.
 */
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using Security.Tests.PointDomain;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class PublishResourceTemplateCommandValidatorTests
    {
        private static bool isValid(int tenantId, string name, string description, bool withProperties) =>
            new PublishResourceTemplateCommandValidator().Validate(new PublishResourceTemplateCommand(null, tenantId, name,
                description, 2, null, ResourceProvisionTypeEnum.MicrosoftTeam,
                withProperties ? ResourceTemplateTests.TeamsProperties() : null, new int[0], null, null, 4)).IsValid;

        /// <summary>
        /// The first row is the only valid one. Each other row breaks exactly one field: an empty
        /// name, an empty description, no property list, or tenant id 0.
        /// </summary>
        [Theory]
        [InlineData(1, "Team", "For teams", true, true)]
        [InlineData(1, "", "For teams", true, false)]
        [InlineData(1, "Team", "", true, false)]
        [InlineData(1, "Team", "For teams", false, false)]
        [InlineData(0, "Team", "For teams", true, false)]
        public void ATemplateNeedsATenantANameADescriptionAndProperties(int tenantId, string name, string description,
            bool withProperties, bool valid)
        {
            Assert.Equal(valid, isValid(tenantId, name, description, withProperties));
        }
    }
}
