using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Business.Audit.CosmosFieldSelectors;
using Xunit;

namespace Security.Tests.Business
{
    public class CosmosFieldSelectorFactoryTests
    {
        // Each kind selects the fields the log index loads for it, by their camel-case document
        // names; NoFilter selects whole documents (no selector).
        [Theory]
        [InlineData(FieldSelectorTypeEnum.UserAnalyticsFieldSelector, "SELECT VALUE {\"operation\": c[\"operation\"], \"objectId\": c[\"objectId\"], \"creationTime\": c[\"creationTime\"]} FROM c ")]
        [InlineData(FieldSelectorTypeEnum.CountOnly, "SELECT VALUE {\"id\": c[\"id\"]} FROM c ")]
        [InlineData(FieldSelectorTypeEnum.NoFilter, null)]
        public void SelectCommandNamesTheKindsFields(FieldSelectorTypeEnum type, string expected)
        {
            Assert.Equal(expected, new CosmosFieldSelectorFactory().CreateFieldSelector(type)?.GenerateSelectCommand());
        }
    }
}
