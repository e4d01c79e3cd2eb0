/*
 * Checks how QueryDefinitionParametersBuilder turns filters into an ARRAY_CONTAINS query fragment
 * over c. fields plus a parameter dictionary, across successive Populate calls on one builder.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using Xunit;

namespace Security.Tests.Business
{
    public class QueryDefinitionParametersBuilderTests
    {
        [Fact]
        public void Populate_JoinsFiltersWithAndAndMatchesNormalizedFieldsInLowerCase()
        {
            var builder = new QueryDefinitionParametersBuilder();

            builder.Populate(new QueryableCollection<string> { List = new List<string> { "John@Contoso.com" } }, "userIds", "userId");
            // The parameter name userIds is already taken, so this filter's parameter becomes
            // userIds1; siteUrl is matched directly and keeps its case.
            builder.Populate(new QueryableCollection<string> { List = new List<string> { "Web1" } }, "userIds", "siteUrl");

            // The userId field is matched through c._userIdNormalized, and its value is lowercased
            // to fit, as the parameter below shows.
            Assert.Equal(" ARRAY_CONTAINS(@userIds, c._userIdNormalized) AND ARRAY_CONTAINS(@userIds1, c.siteUrl)", builder.QueryText);
            Assert.Equal(new[] { "john@contoso.com" }, builder.Parameters["userIds"]);
            Assert.Equal(new[] { "Web1" }, builder.Parameters["userIds1"]);
        }

        // A single file-name value is sent as a one-item array, the form ARRAY_CONTAINS matches.
        [Fact]
        public void Populate_SendsASingleStringValueAsAnArray()
        {
            var builder = new QueryDefinitionParametersBuilder();

            builder.Populate(new MultiFieldQuery<string> { Value = "report.docx", FieldNameList = new List<string> { "SourceFileName" } });

            // The parameter name comes from the field: SourceFileName becomes the camel-cased
            // plural sourceFileNames, matched against c.sourceFileName.
            Assert.Equal(" (  ARRAY_CONTAINS(@sourceFileNames, c.sourceFileName) ) ", builder.QueryText);
            Assert.Equal(new[] { "report.docx" }, builder.Parameters["sourceFileNames"]);
        }

        [Fact]
        public void Populate_RejectsAnAndList()
        {
            var builder = new QueryDefinitionParametersBuilder();

            // A list whose Operator is AND is not supported by this overload.
            Assert.Throws<NotImplementedException>(() => builder.Populate(
                new QueryableCollection<string> { Operator = ListQueryOperatorEnum.AND, List = new List<string> { "a" } }, "userIds", "userId"));
        }
    }
}
