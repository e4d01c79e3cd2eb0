/*
 * Configures AutoMapper conversions between the scheduled-report data-layer entities, the business
 * SubscriptionInfo model and its DTO. Reading an entity turns UTC run times into local time,
 * parses the stored Schedule XML and flattens the owning Principal into owner fields. Writing back
 * serializes the Schedule to XML with the same serializer instance.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Scheduling;
using System;
using System.IO;
using System.Xml.Serialization;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class ScheduledReportProfile : Profile
    {
        /// <summary>
        /// Created once per profile and captured by the mapping lambdas, so reading and writing use
        /// the same Schedule XML format.
        /// </summary>
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(Schedule));

        public ScheduledReportProfile()
        {
            // Null UTC run times stay null, and set ones become the running process's local time.
            // The Schedule column must hold XML text, since StringReader throws on null. The owner
            // fields read through Principal, so it must be loaded.
            CreateMap<ScheduledReportSet, SubscriptionInfo>()
                .ForMember(dest => dest.LastRunOn, opt => opt.MapFrom(src => src.LastRunOnUTC.HasValue ? src.LastRunOnUTC.Value.ToLocalTime() : default(DateTime?)))
                .ForMember(dest => dest.LastSuccessfulRunOn, opt => opt.MapFrom(src => src.LastSuccessfulRunOnUTC.HasValue ? src.LastSuccessfulRunOnUTC.Value.ToLocalTime() : default(DateTime?)))
                .ForMember(dest => dest.Schedule, opt => opt.MapFrom(src => _serializer.Deserialize(new StringReader(src.Schedule))))

                // Connected dynamically from 'Principal' entity
                .ForMember(dest => dest.SubscriptionOwnerPrincipalName, opt => opt.MapFrom(src => src.Principal.Name))
                .ForMember(dest => dest.SubscriptionOwnerDisplayName, opt => opt.MapFrom(src => src.Principal.DisplayName))
                .ForMember(dest => dest.IsSubscriptionOwnerDeleted, opt => opt.MapFrom(src => src.Principal.IsDeleted))
                .ForMember(dest => dest.IsSubscriptionOwnerExternalUser, opt => opt.MapFrom(src => src.Principal.ExternalUser))
                .ForMember(dest => dest.IsSubscriptionOwnerSignInEnabled, opt => opt.MapFrom(src => src.Principal.AccountEnabled))
                ;

            // Only the two key columns are renamed; the other members map by matching names.
            CreateMap<ScheduledReport, ScheduledReportInfo>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.ReportTypeEnumId, opt => opt.MapFrom(src => src.ReportID))
                ;

            CreateMap<SubscriptionInfo, ScheduledReportSet>()
                .ForMember(dest => dest.Schedule, opt => opt.MapFrom(src => XmlSerializerExtensions.SerializeToString(this._serializer, src.Schedule)))
                ;



            // EmailReceiversList is left unset when mapping SubscriptionInfo to the DTO.
            CreateMap<SubscriptionInfo, SubscriptionInfoDTO>().ForMember(dest => dest.EmailReceiversList, opt => opt.Ignore()).ReverseMap();
            // Maps by matching names only, with no Schedule conversion configured here.
            CreateMap<SubscriptionInfoDTO, ScheduledReportSet>();
        }
    }

}
