/*
 * Checks PublishResourceTemplateCommandHandler against a TemplateStore that records its Add and
 * Update calls in Log. The publish helper sends a MicrosoftTeam template command with approval
 * policy 2, MivaVex policies 8 and 9 and the full Teams property list. A null templateId adds a
 * new template, while a given id republishes an existing one, but only for the tenant that owns
 * it.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using Security.Tests.PointDomain;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class PublishResourceTemplateCommandHandlerTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so each test starts with an
        /// empty store and an empty log.
        /// </summary>
        private readonly TemplateStore _store = new TemplateStore();

        private Task<int> publish(int? templateId, int tenantId, string description, string prefix, string suffix) =>
            new PublishResourceTemplateCommandHandler(_store, new PropertyBagFactory()).Handle(
                new PublishResourceTemplateCommand(templateId, tenantId, "Team", description, 2, null,
                    ResourceProvisionTypeEnum.MicrosoftTeam, ResourceTemplateTests.TeamsProperties(), new[] { 8, 9 }, prefix, suffix, 4),
                default);

        [Fact]
        public async Task ANewTemplateIsAddedWithItsNamingRuleAndPolicies()
        {
            // Publishing with a null id is expected to cause exactly one store call, an Add
            // carrying the id the handler returns.
            var id = await publish(null, 1, "For teams", "PRJ-", " ");

            var template = _store.Items[id];
            Assert.Equal(new[] { "Add " + id }, _store.Log);
            Assert.Equal("PRJ-", template.NamingRule.Prefix);
            // A suffix made only of a space is expected to be saved as null, while the prefix
            // "PRJ-" is kept as given.
            Assert.Null(template.NamingRule.Suffix);
            Assert.Equal(2, template.ApprovalPolicyId.Value);
            Assert.Equal(new[] { 8, 9 }, template.MivaVexPolicies.Select(x => x.PolicyId));
        }

        [Fact]
        public async Task OnlyTheOwningTenantRepublishesATemplate()
        {
            var id = await publish(null, 1, "For teams", null, null);

            // Tenant 2 republishing tenant 1's template is reported as a missing resource rather
            // than a permission error, and the description stays unchanged.
            await Assert.ThrowsAsync<ResourceMissingException>(() => publish(id, 2, "Changed", null, null));
            Assert.Equal("For teams", _store.Items[id].Description);

            // The owning tenant's republish goes through as an Update. Here a null prefix and the
            // suffix "-team" are saved.
            await publish(id, 1, "Changed", null, "-team");

            Assert.Equal("Update " + id, _store.Log.Last());
            Assert.Equal("Changed", _store.Items[id].Description);
            Assert.Equal("-team", _store.Items[id].NamingRule.Suffix);
        }
    }
}
