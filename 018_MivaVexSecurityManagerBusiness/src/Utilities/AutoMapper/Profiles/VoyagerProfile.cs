/*
 * Registers AutoMapper maps that turn Voyager activity reports into dashboard and single-object
 * view models. Most maps copy same-named properties, and ForMember calls rename or reshape the
 * rest. mapVisits flattens dated DateVisit series into dictionaries from a date string to a visit
 * count. SingleObjectActivityReportResult feeds four view models, for pages, documents, sites and
 * users, and each one takes its own fields. The element maps let nested objects of those types
 * convert inside the larger reports.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.Voyager;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class VoyagerProfile : Profile
    {
        public VoyagerProfile()
        {
            CreateMap<PageActivityDashboardReport, PageActivityDashboardViewModel>();
            CreateMap<DocumentActivityDashboardReport, DocumentActivityDashboardViewModel>();
                
            // SiteVisits feeds SitesHitHistory, and every other member is matched by name.
            CreateMap<SiteActivityDashboardResult, SiteActivityDashboardViewModel>()//Automap all properties from source with the same name in destination
                .ForMember(x => x.SitesHitHistory,//Manually map custom mapped values.
                    opts => opts.MapFrom(x => x.SiteVisits));

            CreateMap<SiteActivity, SiteActivityViewModel>();
            
            CreateMap<TopVisitedObjectEntry.TopVisitedObject, TopVisitedObjectViewModel>();


            CreateMap<UserActivityDashboardResult, UserActivityDashboardViewModel>();

            //SiteHitHistory Maps
            CreateMap<SiteHitHistory, SiteHitHistoryViewModel>()
                .ForMember(x => x.HitsByDate, opts => opts.MapFrom(x => mapVisits(x.HitsByDate)));

            CreateMap<TopVisitedObjectEntry, TopVisitedObjectEntryViewModel>();
            CreateMap<TopUser, TopUserViewModel>();
            CreateMap<DeviceUsage, DeviceUsageViewModel>();
            CreateMap<WeekDayVisit, WeekDayVisitViewModel>();
            CreateMap<SiteVisitsWeeklyDistribution, SiteVisitsWeeklyDistributionViewModel>();

            CreateMap<SharePointSiteContentActivity, SiteContentExtendedTreeViewModel>();


            // Page view: the total comes from the unique page count, and the dated series comes
            // from UniquePagesVisitedByDate.
            CreateMap<SingleObjectActivityReportResult, SingleObjectPageActivityViewModel>()
                .ForMember(x => x.TotalActivePagesCount, opts => opts.MapFrom(x => x.UniquePagesCount))
                .ForMember(x => x.TopPages, opts => opts.MapFrom(x => x.TopPages))
                .ForMember(x => x.ActivePagesCountByDate, opts => opts.MapFrom(x => mapVisits(x.UniquePagesVisitedByDate)));

            // The document view mirrors the page map, using the unique document count and
            // UniqueDocumentsVisitedByDate.
            CreateMap<SingleObjectActivityReportResult, SingleObjectDocumentActivityViewModel>()
                .ForMember(x => x.TotalActiveDocumentsCount, opts => opts.MapFrom(x => x.UniqueDocumentsCount))
                .ForMember(x => x.TopDocuments, opts => opts.MapFrom(x => x.TopDocuments))
                .ForMember(x => x.ActiveDocumentCountByDate, opts => opts.MapFrom(x => mapVisits(x.UniqueDocumentsVisitedByDate)));

            // The site view renames the hit and visitor totals and flattens two dated series. It
            // also wraps LastActivity in a new ActivityDateTime built with true instead of copying
            // it.
            CreateMap<SingleObjectActivityReportResult, SingleObjectSiteActivityViewModel>()
                .ForMember(x => x.TotalHits, opts => opts.MapFrom(x => x.HitsTotal))
                .ForMember(x => x.UniqueVisitors, opts => opts.MapFrom(x => x.UniqueVisitorsCount))
                .ForMember(x => x.HitsByDate, opts => opts.MapFrom(x => mapVisits(x.HitsByDate)))
                .ForMember(x => x.LastActivity, opts => opts.MapFrom(x => new ActivityDateTime(x.LastActivity, true)))
                .ForMember(x => x.UniqueVisitorsByDate, opts => opts.MapFrom(x => mapVisits(x.VisitorsByDate)));

            // The user view customises only VisitorsByDate, and its other members match by name.
            CreateMap<SingleObjectActivityReportResult, SingleObjectUserActivityViewModel>()
                .ForMember(x => x.VisitorsByDate, opts => opts.MapFrom(x => mapVisits(x.VisitorsByDate)));

            CreateMap<SingleTeamActivityActiveUser, TeamsActivityTopActiveUserViewModel>();
            CreateMap<SingleTeamActivityActiveChannel, TeamsActivityTopActiveChannelViewModel>();
            // Renames the active user and channel lists to their Most-prefixed members and
            // flattens the dated active-user series.
            CreateMap<SingleTeamActivityReportResult, SingleTeamActivityViewModel>()
                .ForMember(x => x.MostActiveUsers, opts => opts.MapFrom(x => x.ActiveUsers))
                .ForMember(x => x.MostActiveChannels, opts => opts.MapFrom(x => x.ActiveChannels))
                .ForMember(x => x.ActiveUsersByDate, opts => opts.MapFrom(x => mapVisits(x.ActiveUsersByDate)));
        }
        
        /// <summary>
        /// Feeds every dated series above: a DateVisit with VisitCount 12 becomes an entry from its
        /// Date, formatted with AnalyticsData.DateFormat, to 12. Dates that format to the same
        /// string, or a null sequence, make ToDictionary throw and the mapping fail.
        /// </summary>
        private Dictionary<string, int> mapVisits(IEnumerable<DateVisit> visitsByDate)
        {
            return visitsByDate.ToDictionary(y => y.Date.ToString(AnalyticsData.DateFormat), y => y.VisitCount);
        }

    }
}
