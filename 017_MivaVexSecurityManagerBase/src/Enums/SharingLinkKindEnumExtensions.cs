/*
 * Maps sharing link kinds to display labels and compares a label against a kind.
 */
using System;

namespace MivaVex.SecurityManager.Base.Enums
{
    public static class SharingLinkKindEnumExtensions
    {
        public static string GetSharingLinkTypeString(this SharingLinkKindEnum sharingLinkKind)
        {
            // Several kinds share one label, e.g. OrganizationView and OrganizationEdit both give
            // the organization-wide label, and unlisted kinds give an empty string. The
            // specific-link label has a lowercase 'link', unlike the others.
            switch (sharingLinkKind)
            {
                case SharingLinkKindEnum.OrganizationView:
                case SharingLinkKindEnum.OrganizationEdit:
                    return "Sharing Link (organization wide)";
                case SharingLinkKindEnum.Direct:
                case SharingLinkKindEnum.Flexible:
                    return "Sharing link (specific)";
                case SharingLinkKindEnum.AnonymousView:
                case SharingLinkKindEnum.AnonymousEdit:
                case SharingLinkKindEnum.AnonymousViewPasswordProtected:
                case SharingLinkKindEnum.AnonymousEditPasswordProtected:
                    return "Sharing Link (anyone)";
                default:
                    return "";
            }
        }
        
        public static bool IsStringEqual(this SharingLinkKindEnum sharingLinkKind, string value)
        {
            var stringValue = GetSharingLinkTypeString(sharingLinkKind);
            // Ordinal, case-sensitive comparison, so the caller's text must match the casing
            // exactly; an unlisted kind matches only the empty string, and null never matches.
            return stringValue.Equals(value);
        }
    }
}
