/*
 * Checks the rules ResourceTemplate enforces when built or described. The publish helper turns a
 * property list into a Teams property bag with PropertyBagFactory and builds a template around it.
 * When no list is given, it passes null through. Missing Teams properties, a blank name or
 * description, and a missing bag are each expected to throw. TeamsProperties also supplies the
 * full property list used by the application tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;
using Xunit;

namespace Security.Tests.PointDomain
{
    public class ResourceTemplateTests
    {
        /// <summary>
        /// These nine properties form the full Teams list, and owners and members hold empty lists.
        /// Other tests index into this list by position, where index 7 is owners.
        /// </summary>
        internal static List<ITemplateProperty> TeamsProperties() => new List<ITemplateProperty>
        {
            new TemplateProperty<string>("msTemplateId", "standard"),
            new TemplateProperty<bool>("privacy", true),
            new TemplateProperty<bool>("includeRequesterAsOwner", true),
            new TemplateProperty<bool>("includeManagerOfRequesterAsOwner", false),
            new TemplateProperty<bool>("includeRequesterAsMember", false),
            new TemplateProperty<bool>("includeManagerOfRequesterAsMember", false),
            new TemplateProperty<bool>("showWorkspaceInOutlook", false),
            new TemplateProperty<object>("owners", new List<object>()),
            new TemplateProperty<object>("members", new List<object>()),
        };

        private static ResourceTemplate publish(string name, string description, IEnumerable<ITemplateProperty> properties)
        {
            // A null list gives a null bag without calling the factory, so the template
            // constructor itself meets the missing bag.
            var bag = properties == null ? null : new PropertyBagFactory().Create(properties, ResourceProvisionTypeEnum.MicrosoftTeam);
            return new ResourceTemplate(ResourceTemplateId.Of(1), name, description, ResourceProvisionTypeEnum.MicrosoftTeam,
                ApprovalPolicyId.Of(2), null, null, null, bag, new ApplicationVersion("1.0"), TenantId.Of(3),
                DateTime.UtcNow, AdminId.Of(4));
        }

        [Fact]
        public void ATeamsTemplateNeedsEveryTeamsProperty()
        {
            // Dropping privacy and owners leaves seven properties. The thrown
            // InvalidPropertyBagException is expected to list exactly those two, each as
            // MissingProperty.
            var properties = TeamsProperties().Where(x => x.Name != "privacy" && x.Name != "owners");

            var ex = Assert.Throws<InvalidPropertyBagException>(() => publish("Team", "For teams", properties));

            // The names are sorted before comparing, so the order in which errors are recorded
            // does not matter.
            Assert.Equal(new[] { "owners", "privacy" }, ex.ErrorRecords.Select(x => x.PropertyName).OrderBy(x => x));
            Assert.All(ex.ErrorRecords, x => Assert.Equal(PropertyBagErrorTypeEnum.MissingProperty, x.ErrorType));
            // The same call with the full list succeeds, which shows the failure came only from
            // the missing properties.
            Assert.Equal("For teams", publish("Team", "For teams", TeamsProperties()).Description);
        }

        /// <summary>
        /// A name made only of a space counts as missing, just like an empty description.
        /// </summary>
        [Theory]
        [InlineData(" ", "description")]
        [InlineData("name", "")]
        public void ATemplateNeedsANameAndADescription(string name, string description)
        {
            Assert.Throws<ArgumentException>(() => publish(name, description, TeamsProperties()));

            var template = publish("Team", "For teams", TeamsProperties());
            // Describe applies the same rule to an existing template, and the name is expected to
            // stay unchanged after it throws.
            Assert.Throws<ArgumentException>(() => template.Describe(name, description));
            Assert.Equal("Team", template.Name);
        }

        [Fact]
        public void ATemplateNeedsAPropertyBag()
        {
            Assert.Throws<ArgumentNullException>(() => publish("Team", "For teams", null));
        }
    }
}
