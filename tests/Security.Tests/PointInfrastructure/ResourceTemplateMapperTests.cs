/*
 * Builds a Microsoft Teams resource template with a naming rule, one applied policy and a property
 * bag from ResourceTemplateTests.TeamsProperties. It maps the template onto a fresh EF row and
 * maps the row back. Between the two steps, the test fills in the Policy that the applied-policy
 * row names. It then checks the naming rule columns, the policy type, the approval policy and
 * tenant ids, and two property values after the round trip.
 */
using System;
using System.Linq;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.Point.Provisioning.Infrastructure.ResourceTemplates;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.DataLayer;
using Security.Tests.PointDomain;
using Xunit;
using ResourceTemplate = MivaVex.Point.Provisioning.Domain.ResourceTemplates.ResourceTemplate;
using EfResourceTemplate = MivaVex.SecurityManager.DataLayer.ResourceTemplate;

namespace Security.Tests.PointInfrastructure
{
    public class ResourceTemplateMapperTests
    {
        [Fact]
        public void ATemplateComesBackFromItsRowsWithItsRuleBagAndPolicies()
        {
            var bag = new PropertyBagFactory().Create(ResourceTemplateTests.TeamsProperties(), ResourceProvisionTypeEnum.MicrosoftTeam);
            var template = new ResourceTemplate(ResourceTemplateId.Of(1), "Team", "For teams", ResourceProvisionTypeEnum.MicrosoftTeam,
                ApprovalPolicyId.Of(2), null, NamingRule.Create("PRJ-", "-X"), new[] { new MivaVexPolicy(8, MivaVexPolicyType.MaxGroupOwners) },
                bag, new ApplicationVersion("1.0"), TenantId.Of(3), DateTime.UtcNow, AdminId.Of(4));
            var mapper = new ResourceTemplateMapper(PointRows.UnitOfWork(), new PropertyBagFactory());

            var row = new EfResourceTemplate();
            mapper.MapToEfDto(template, row);
            // The repository loads each applied policy with the policy it names.
            row.ResourceTemplateAppliedPolicies.Single().Policy = new Policy { Id = 8, Type = PolicyTypeEnum.MaxGroupOwners };
            var loaded = mapper.MapToDomainEntity(row);

            Assert.Equal(("PRJ-", "-X"), (row.CreationRules.Single().NamingRule_Prefix, row.CreationRules.Single().NamingRule_Suffix));
            // A freshly created rule with the same prefix and suffix must equal the loaded one, so
            // the rule compares by value.
            Assert.Equal(NamingRule.Create("PRJ-", "-X"), loaded.NamingRule);
            Assert.Equal(MivaVexPolicyType.MaxGroupOwners, loaded.MivaVexPolicies.Single().PolicyType);
            Assert.Equal((2, 3), (loaded.ApprovalPolicyId.Value, loaded.TenantId.Value));
            // These values come from the shared team properties in ResourceTemplateTests; the bag
            // must rebuild them with their types.
            Assert.True(loaded.PropertyBag.GetProperty<bool>("privacy").Value);
            Assert.Equal("standard", loaded.PropertyBag.GetProperty<string>("msTemplateId").Value);
        }
    }
}
