/*
 * Holds a row for an external user found in a site. It has the user name linked through
 * PrincipalID, the site name linked through SiteID, site type, email, username, email domain and
 * last login. IsExternalUser is fixed to true and AuditInfoType to ExternalUser, so every row of
 * this type reports as external whatever data fills it. SiteTypeLabel and Domain are computed on
 * every read, from SiteType and Email.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    [TypeScript]
    public class ExternalUsersViewModel : BaseUserViewModel, ISiteIconFormatter, IAuditRowInfoData
    {
        [DrillToLinkedColumnDefinition(nameof(PrincipalID), entityType: EntityTypeEnum.User, linkTargetType: LinkTargetTypeEnum.Blade, MinWidth = 200)]
        public override string Name { get; set; }
        
        /// <summary>
        /// Linked through the nullable SiteID and given EmptyValueText "-"; nameof keeps the linked
        /// property's name in step if SiteID is renamed.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(SiteID), entityType:EntityTypeEnum.GenericObject, linkTargetType: LinkTargetTypeEnum.Blade, EmptyValueText = "-", MinWidth = 250)]
        public string SiteName { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        [ColumnDefinition(HeaderText = "Site Type", IsVisibleByDefault = false, MinWidth = 200)]
        public string SiteTypeLabel => SiteType.GetDescription();


        [EmailColumnDefinition(MinWidth = 250)]
        public override string Email { get; set; }
        
        [ColumnDefinition(MinWidth = 400)]
        public override string Username { get; set; }

        [TypeScriptIsNullable]
        [ColumnDefinition(MinWidth = 150)]
        public string Domain => Email?.LastIndexOf("@", StringComparison.Ordinal) is int atIndex && atIndex != -1 && atIndex + 1 != Email.Length ? Email.Substring(atIndex + 1).ToLower() : null;

        /// <summary>
        /// Nullable, unlike SpObjectID and PrincipalID, so a row can lack a site.
        /// </summary>
        public int? SiteID { get; set; }

        public int SpObjectID { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// This is the external user principal id (user is user in the site collection)
        /// </summary>
        public int PrincipalID { get; set; }

        /// <summary>
        /// Getter-only override that always returns true, so this type cannot mark a row as
        /// internal.
        /// </summary>
        public override bool IsExternalUser => true;

        public AuditInfoEnum AuditInfoType => AuditInfoEnum.ExternalUser;
        
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<string> AuditItem { get; set; } = new List<string>();
        
        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Last Logged In", Width = 170, MinWidth = 170)]
        public DateTime? LastLoggedIn { get; set; }
    }
}
