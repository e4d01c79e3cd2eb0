/*
 * Builds a description of a sharing link from either a CSOM SharingLinkInfo or a sharing-link
 * template element. Both constructors are internal and every property is get-only, so the values
 * are fixed once built.
 */
using Microsoft.SharePoint.Client.Sharing;
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientSharingLinkInfo
    {
        public SharingLinkKindEnum Kind { get; }

        public DateTime? CreatedOn { get; }

        public DateTime? ExpiresOn { get; }

        public string Url { get; }

        public Guid ShareId { get; }

        public bool RequiresPassword { get; }

        internal ClientSharingLinkInfo(Microsoft.SharePoint.Client.SharingLinkInfo sharingInfo)
        {
            this.Kind = (SharingLinkKindEnum)sharingInfo.LinkKind;
            // Null or empty text gives null; otherwise the text is parsed with the current culture
            // and converted to UTC.
            this.CreatedOn = string.IsNullOrEmpty(sharingInfo.Created) ? (DateTime?)null : DateTime.Parse(sharingInfo.Created).ToUniversalTime();
            this.ExpiresOn = string.IsNullOrEmpty(sharingInfo.Expiration) ? (DateTime?)null : DateTime.Parse(sharingInfo.Expiration).ToUniversalTime();
            this.Url = sharingInfo.Url;
            this.ShareId = sharingInfo.ShareId;
            this.RequiresPassword = sharingInfo.RequiresPassword;
        }

        internal ClientSharingLinkInfo(sharingLinkTemplatesTemplatesElement sharingInfo)
        {
            // A link whose kind is AnonymousAccess and which also allows anonymous access is split
            // by IsEditLink into AnonymousEdit or AnonymousView; any other kind is cast by number,
            // and && means AllowsAnonymousAccess is read only when the kind matches.
            this.Kind = (sharingInfo.linkDetails.LinkKind.Value == (int)SharePointSharingLinkKind.AnonymousAccess) && sharingInfo.linkDetails.AllowsAnonymousAccess.Value
                ? (sharingInfo.linkDetails.IsEditLink.Value ? SharingLinkKindEnum.AnonymousEdit : SharingLinkKindEnum.AnonymousView)
                : (SharingLinkKindEnum)sharingInfo.linkDetails.LinkKind.Value;
            // Dates are taken as given, without the UTC conversion the other constructor applies.
            this.CreatedOn = sharingInfo.linkDetails.Created;
            this.ExpiresOn = sharingInfo.linkDetails.ExpirationDate;
            this.Url = sharingInfo.linkDetails.Url;
            this.ShareId = new Guid(sharingInfo.linkDetails.ShareId.Value);
            this.RequiresPassword = sharingInfo.linkDetails.RequiresPassword.Value;
        }
    }
}
