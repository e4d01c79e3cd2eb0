/*
 * Checks the audit query that QueryDataMapper builds for a web chosen on a OneDrive site. The web
 * is linked to the site because its SiteId equals the site's DatabaseId, 5. Site and web go in
 * with a one-day date range, and the test unpacks the resulting ComplexQuery to find the one
 * nested query naming the field and value used to match the web.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using Xunit;

namespace Security.Tests.Business
{
    public class QueryDataMapperTests
    {
        // A web chosen on a OneDrive site is matched by ListId, the field OneDrive
        // logs it under, not by WebId.
        [Fact]
        public void MapSiteObjectQueryParams_MatchesAWebOnAOneDriveSiteByListId()
        {
            var oneDrive = new SiteInfo { DatabaseId = 5, Guid = Guid.NewGuid(), SiteType = SiteTypeEnum.OneDrive };
            // SiteId 5 ties this web to the OneDrive site whose DatabaseId is 5.
            var web = new SharePointObjectData { SiteId = 5, SPGuid = Guid.NewGuid(), SPObjectTypeID = (int)SharePointObjectTypeEnum.Web };

            var query = (ComplexQuery)QueryDataMapper.MapSiteObjectQueryParams(Guid.NewGuid(), new List<SiteInfo> { oneDrive },
                new List<SharePointObjectData> { web }, null, new DateFilterDTO { From = new DateTime(2024, 3, 1), To = new DateTime(2024, 3, 2) });

            // Assert.Single fails if the mapper puts any other queryable property beside the web
            // match.
            var objectQuery = Assert.IsType<ComplexQuery>(Assert.Single(query.QueryableProperties.List));
            Assert.Equal(new[] { "ListId" }, objectQuery.QueryDefinition.FieldNameList);
            Assert.Equal(new[] { web.SPGuid.ToString() }, objectQuery.QueryDefinition.Value);
        }
    }
}
