/*
 * Checks that a Teams property bag survives a JSON round trip with Newtonsoft.Json. The bag is
 * serialized, read back as TemplateProperty<object> items and rebuilt by PropertyBagFactory. The
 * rebuilt bag must still be valid and give the original values and permission level through typed
 * reads.
 */
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Security.Tests.PointDomain
{
    public class TemplatePropertyBagTests
    {
        [Fact]
        public void AStoredBagReadsBackItsTypedValues()
        {
            var factory = new PropertyBagFactory();
            var properties = ResourceTemplateTests.TeamsProperties();
            // Index 7 of TeamsProperties is owners. It is replaced with a one-item list and
            // permission level Append, so both a value and a non-default level must survive the
            // round trip.
            properties[7] = new TemplateProperty<object>("owners", new List<object> { "a" }, RequesterPermissionLevelEnum.Append);

            // Templates store their bag as JSON and load it back as TemplateProperty<object>.
            var json = JsonConvert.SerializeObject(factory.Create(properties, ResourceProvisionTypeEnum.MicrosoftTeam));
            var loaded = factory.Create(JsonConvert.DeserializeObject<IEnumerable<TemplateProperty<object>>>(json),
                ResourceProvisionTypeEnum.MicrosoftTeam);

            Assert.True(loaded.IsValid());
            Assert.True(loaded.GetProperty<bool>("privacy").Value);
            Assert.Equal("standard", loaded.GetProperty<string>("msTemplateId").Value);
            // After deserialization the owners list comes back as a JArray. It is therefore read
            // as one and turned back into strings with ToObject.
            var owners = loaded.GetProperty<JArray>("owners");
            Assert.Equal(new[] { "a" }, owners.Value.ToObject<string[]>());
            Assert.Equal(RequesterPermissionLevelEnum.Append, owners.RequesterPermissionLevel);
        }
    }
}
