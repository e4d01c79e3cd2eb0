/*
 * Checks the path from audit overview parameters through QueryDataMapper to a query definition,
 * looking at both the query text and its bound parameters.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using Xunit;

namespace Security.Tests.Business
{
    public class AuditOverviewQueryablePropertiesTests
    {
        // The users picked on the audit overview are written into the query, matched on the
        // lower-cased user id.
        [Fact]
        public void UserFilterIsWrittenIntoTheQuery()
        {
            var query = QueryDataMapper.MapAuditOverviewQueryParams(new AuditOverviewQueryParams
            {
                TenantGuid = Guid.NewGuid(), From = new DateTime(2024, 3, 1), To = new DateTime(2024, 3, 2),
                Users = new List<string> { "Ann@Contoso.com" }
            });

            var builder = query.GenerateQueryDefinitionParameters();

            Assert.Contains("ARRAY_CONTAINS(@userIds, c._userIdNormalized)", builder.QueryText);
            // The mixed-case address comes back lower-cased, as a one-element array bound to the
            // userIds parameter rather than written into the text.
            Assert.Equal(new[] { "ann@contoso.com" }, builder.Parameters["userIds"]);
        }
    }
}
