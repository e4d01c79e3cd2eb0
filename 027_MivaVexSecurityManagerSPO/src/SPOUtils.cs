/*
 * Static helpers for SharePoint Online and Microsoft Graph values. They pick one of two tenant
 * sharing settings by a fixed precedence, map a site template id such as "STS#3" to a display
 * title, and test whether a Graph directory object's OData type string matches a given member
 * kind. Each method works only on its arguments and keeps no state.
 */
using System;
using System.IO;
using Microsoft.Graph;
using Microsoft.SharePoint.Client.Utilities;
using Microsoft.Online.SharePoint.TenantManagement;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO
{
    public static class SPOUtils
    {
        /// <summary>
        /// These constants are compared by exact, case-sensitive string match against
        /// DirectoryObject.ODataType in IsDirectoryObjectType. Any other spelling falls to that
        /// method's unmatched branch.
        /// </summary>
        public const string UserODataTypeString = "#microsoft.graph.user";
        public const string GroupODataTypeString = "#microsoft.graph.group";
        public const string ServicePrincipalODataTypeString = "#microsoft.graph.servicePrincipal";

        

        /// <summary>
        /// Checks run in a fixed order: Disabled, ExistingExternalUserSharingOnly,
        /// ExternalUserSharingOnly, then ExternalUserAndGuestSharing. The first of these that
        /// either argument holds is returned, so Disabled with any value gives Disabled.
        /// ExternalUserSharingOnly with ExternalUserAndGuestSharing gives ExternalUserSharingOnly,
        /// and argument order never changes the result.
        /// </summary>
        public static SharingCapabilities GetLeastPermissiveSharingCapability(SharingCapabilities first, SharingCapabilities second)
        {
            if (first == SharingCapabilities.Disabled || second == SharingCapabilities.Disabled)
                return SharingCapabilities.Disabled;
            if (first == SharingCapabilities.ExistingExternalUserSharingOnly || 
                second == SharingCapabilities.ExistingExternalUserSharingOnly)
                return SharingCapabilities.ExistingExternalUserSharingOnly;
            if (first == SharingCapabilities.ExternalUserSharingOnly || 
                second == SharingCapabilities.ExternalUserSharingOnly)
                return SharingCapabilities.ExternalUserSharingOnly;
            if (first == SharingCapabilities.ExternalUserAndGuestSharing || 
                second == SharingCapabilities.ExternalUserAndGuestSharing)
                return SharingCapabilities.ExternalUserAndGuestSharing;

            // Reached only when neither argument equals any of the four checked values.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Matches the whole id, including its "#" suffix, exactly and with case, so "STS#0" and
        /// "STS#3" give different titles. "sts#3", null and any unlisted id all fall to the
        /// default.
        /// </summary>
        public static string SiteTemplateTitle(string templateId)
        {
            switch (templateId)
            {
                case "ACCSRV#0": return "Access Services Site";
                case "ACCSVC#0": return "Access Services Site Internal";
                case "ACCSVC#1": return "Access Services Site";
                case "APP#0": return "App Template";
                case "APPCATALOG#0": return "App Catalog Site";
                case "BDR#0": return "Document Center";
                case "BICenterSite#0": return "Business Intelligence Center";
                case "BLANKINTERNET#0": return "Publishing Site";
                case "BLANKINTERNET#1": return "Press Releases Site";
                case "BLANKINTERNET#2": return "Publishing Site with Workflow";
                case "BLANKINTERNETCONTAINER#0": return "Publishing Portal";
                case "BLOG#0": return "Blog";
                case "CENTRALADMIN#0": return "Central Admin Site";
                case "CMSPUBLISHING#0": return "Publishing Site";
                case "COMMUNITY#0": return "Community Site";
                case "COMMUNITYPORTAL#0": return "Community Portal";
                case "DEV#0": return "Developer Site";
                case "EDISC#0": return "eDiscovery Center";
                case "EDISC#1": return "eDiscovery Case";
                case "ENTERWIKI#0": return "Enterprise Wiki";
                case "GLOBAL#0": return "Global template";
                case "MPS#0": return "Basic Meeting Workspace";
                case "MPS#1": return "Blank Meeting Workspace";
                case "MPS#2": return "Decision Meeting Workspace";
                case "MPS#3": return "Social Meeting Workspace";
                case "MPS#4": return "Multipage Meeting Workspace";
                case "OFFILE#0": return "(obsolete) Records Center";
                case "OFFILE#1": return "Records Center";
                case "OSRV#0": return "Shared Services Administration Site";
                case "POINTPUBLISHINGHUB#0": return "PointPublishing Hub";
                case "POINTPUBLISHINGPERSONAL#0": return "PointPublishing Personal";
                case "POINTPUBLISHINGTOPIC#0": return "PointPublishing Topic";
                case "POLICYCTR#0": return "Compliance Policy Center";
                case "PPSMASite#0": return "PerformancePoint";
                case "PRODUCTCATALOG#0": return "Product Catalog";
                case "PROFILES#0": return "Profiles";
                case "PROJECTSITE#0": return "Project Site";
                case "PWA#0": return "Project Web App Site";
                case "PWS#0": return "Microsoft Project Site";
                case "SGS#0": return "Group Work Site";
                case "SPS#0": return "SharePoint Portal Server Site";
                case "SPSCOMMU#0": return "Community area template";
                case "SPSMSITE#0": return "Personalization Site";
                case "SPSMSITEHOST#0": return "My Site Host";
                case "SPSNEWS#0": return "News Site";
                // Several ids share one title; SPSNEWS#0 and SPSNHOME#0 both give "News Site".
                case "SPSNHOME#0": return "News Site";
                case "SPSPERS#2": return "Storage And Social SharePoint Portal Server Personal Space";
                case "SPSPERS#3": return "Storage Only SharePoint Portal Server Personal Space";
                case "SPSPERS#4": return "Social Only SharePoint Portal Server Personal Space";
                case "SPSPERS#5": return "Empty SharePoint Portal Server Personal Space";
                // SPSPERS#6 through SPSPERS#9 fall through to one shared return, the same title
                // SPSPERS#2 gives.
                case "SPSPERS#6":
                case "SPSPERS#7":
                case "SPSPERS#8":
                case "SPSPERS#9": return "Storage And Social SharePoint Portal Server Personal Space";

                case "SPSPORTAL#0": return "Collaboration Portal";
                case "SPSREPORTCENTER#0": return "Report Center";
                case "SPSSITES#0": return "Site Directory";
                case "SPSTOC#0": return "Contents area Template";
                case "SPSTOPIC#0": return "Topic area template";
                case "SRCHCEN#0": return "Enterprise Search Center";
                case "SRCHCENTERLITE#0": return "Basic Search Center";
                case "SRCHCENTERLITE#1": return "Basic Search Center";
                case "STS#1": return "Blank Site";
                case "STS#2": return "Document Workspace";
                case "TBH#0": return "In-Place Hold Policy Center";
                case "TENANTADMIN#0": return "Tenant Admin Site";
                case "visprus#0": return "Visio Process Repository";
                case "WIKI#0": return "Wiki Site";
                case "SITEPAGEPUBLISHING#0": return "Communication site";
                // STS#0 is labelled as the classic team site, while STS#3 and GROUP#0 below both
                // give "Team site" with a lowercase s.
                case "STS#0": return "Team site (classic experience)"; //; team site
                case "STS#3": return "Team site";
                case "GROUP#0": return "Team site";
                // SPSPERS#0 and SPSPERS#10 both give "Personal Site".
                case "SPSPERS#0": return "Personal Site";
                case "SPSPERS#10": return "Personal Site";
                // Any id not listed, null included, returns "Team Site" with a capital S. This
                // differs in case from the "Team site" returned for STS#3 and GROUP#0, which
                // matters to callers that compare titles as strings.
                default: return "Team Site";
            }
        }

        /// <summary>
        /// Maps the object's OData type string to a member kind, or to null when the string is not
        /// one of the three constants. It then compares that result with role. For example,
        /// "#microsoft.graph.group" with Group gives true, and the same object with User gives
        /// false.
        /// </summary>
        public static bool IsDirectoryObjectType(this DirectoryObject directoryObject,
            MsGraphGroupMemberTypeEnum role)
        {
            MsGraphGroupMemberTypeEnum? resultRole;
            switch (directoryObject.ODataType)
            {
                case UserODataTypeString:
                    resultRole = MsGraphGroupMemberTypeEnum.User;

                    break;
                case GroupODataTypeString:
                    resultRole = MsGraphGroupMemberTypeEnum.Group;

                    break;
                case ServicePrincipalODataTypeString:
                    resultRole = MsGraphGroupMemberTypeEnum.ServicePrincipal;

                    break;
                // A null or unrecognized ODataType lands here, and comparing null with any role
                // value is false, so such objects never match.
                default:
                    resultRole = null;
                    break;
            }

            return resultRole == role;
        }
    }
}
