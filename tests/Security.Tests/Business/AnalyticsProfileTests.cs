/*
 * Checks that the AutoMapper analytics profile copies the audit counts, the last visit time and
 * the hits chart from AnalyticsData into AnalyticsViewModel. SharePoint activity is left unset.
 */
using System;
using AutoMapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles;
using Xunit;

namespace Security.Tests.Business
{
    public class AnalyticsProfileTests
    {
        [Fact]
        public void AuditFiguresAndChartsAreMappedIntoTheViewModel()
        {
            IMapper mapper = new MapperConfiguration(c => c.AddProfile<AnalyticsProfile>()).CreateMapper();
            var data = new AnalyticsData { ConnectedSiteCollectionID = 7, SiteHits = 12, UniqueVisitors = 3, FilesViewed = 5, LastVisited = new DateTime(2026, 1, 2) };
            // The key is today's date written in the data type's own DateFormat, so the entry uses
            // the same key format the type itself expects.
            data.HitsChartData[DateTime.UtcNow.Date.ToString(AnalyticsData.DateFormat)] = 12;

            AnalyticsViewModel model = mapper.Map<AnalyticsViewModel>(data);

            Assert.Equal(7, model.ConnectedSiteCollectionID);
            Assert.Equal(12, model.SiteHits);
            Assert.Equal(3, model.UniqueVisitors);
            Assert.Equal(5, model.FilesViewed);
            Assert.Equal(new DateTime(2026, 1, 2), model.LastVisited);
            // The hits chart must compare equal entry for entry with the source dictionary.
            Assert.Equal(data.HitsChartData, model.HitsChartData);
            // The test adds nothing to the unique-visitor chart, yet the model holds 31 entries
            // for it.
            Assert.Equal(31, model.UniqueVisitorsChartData.Count);
            Assert.Null(model.SharePointActivity);
        }
    }
}
