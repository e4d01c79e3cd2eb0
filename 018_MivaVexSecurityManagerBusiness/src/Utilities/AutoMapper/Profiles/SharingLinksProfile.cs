/*
 * Turns SharingLinksData records into SharingLinksTreeViewModel entries through one AutoMapper map
 * set up in the constructor. The integer link kind is cast to SharingLinkKindEnum twice: once for
 * its description text and once, through the private helper, to pick the audit info type. Every
 * mapped item is tagged as a sharing link entity.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class SharingLinksProfile : Profile
    {
        public SharingLinksProfile()
        {
            CreateMap<SharingLinksData, SharingLinksTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ItemDatabaseID))
                .ForMember(dest => dest.LinkType, opt => opt.MapFrom(src => ((SharingLinkKindEnum)src.SharingLinkKindID).GetDescription()))
                .ForMember(dest => dest.LinkTypeID, opt => opt.MapFrom(src => src.SharingLinkKindID))
                .ForMember(dest => dest.LinkUrl, opt => opt.MapFrom(src => src.Link))
                .ForMember(dest => dest.AssociatedSharePointGroupID, opt => opt.MapFrom(src => src.AssociatedSharePointGroupID))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharingLink))
                .ForMember(dest => dest.AuditInfoType, opt => opt.MapFrom(src => getAduitInfoTypeForLinkType(src.SharingLinkKindID)))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => new List<string>() { src.SPGuid.ToString() }))
                .ForMember(dest => dest.ExpiresOn, opt => opt.NullSubstitute(DateTime.MaxValue));
        }

        /// <summary>
        /// Both edit kinds give EditSharingLinkBroke, and only ViewAnonymous gives
        /// ViewSharingLinkBroke.
        /// </summary>
        private AuditInfoEnum getAduitInfoTypeForLinkType(int sharingLinkKindId)
        {
            var sharingLinkKind = (SharingLinkKindEnum)sharingLinkKindId;

            switch (sharingLinkKind)
            {
                case SharingLinkKindEnum.PeopleSpecific:
                case SharingLinkKindEnum.ExternalSpecific:
                    return AuditInfoEnum.PeopleEditSharingLinkBroke;

                case SharingLinkKindEnum.EditAnonymous:
                case SharingLinkKindEnum.EditOrganization:
                    return AuditInfoEnum.EditSharingLinkBroke;

                case SharingLinkKindEnum.ViewAnonymous:
                    return AuditInfoEnum.ViewSharingLinkBroke;

                // The cast does not check the value, so an ID outside the enum, and any unlisted
                // kind, also gets PeopleEditSharingLinkBroke.
                default:
                    return AuditInfoEnum.PeopleEditSharingLinkBroke;
            }
        }
    }
}
