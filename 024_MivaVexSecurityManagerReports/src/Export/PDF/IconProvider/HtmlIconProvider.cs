/*
 * Picks the icon shown beside a grid cell in a PDF export from the kind of entity the row, or the
 * column's drill target, describes. GetIcon dispatches on that entity type to private helpers.
 * Each helper reads the row through a formatter interface the row may or may not implement, and
 * returns null when that interface is missing or no icon fits. GetUserIconClassName reuses the
 * user icon result and turns it into an extra CSS class for deleted, inactive or external
 * principals. The class keeps no state, so its methods can be called in any order.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers;

namespace MivaVex.SecurityManager.Reports.Export.PDF.IconProvider
{
	public class HtmlIconProvider
	{
		public HtmlIconsEnum? GetIcon(ColumnDefinition column, object cellValue, GridRowData row)
		{
			if (!column.HasIcon)
			{
				return null;
			}

			// The column's drill target wins over the row's own type. For example, a column
			// drilling to Site on a User row asks the row for a site icon, and gives null unless
			// the row also implements ISiteIconFormatter.
			var entityType = column.DrillToLinkedType != EntityTypeEnum.NotSet
				? column.DrillToLinkedType
				: row.EntityType;

			switch (entityType)
			{
				case EntityTypeEnum.Site:
					// An `as` cast yields null when the row lacks the interface, and the helpers
					// turn a null row into a null icon.
					return this.getSiteIconType(row as ISiteIconFormatter);
				case EntityTypeEnum.SpObject:
					return getSharePointObjectIcon(row as ISpObjectIconFormatter);
				case EntityTypeEnum.Group:
					// The group and user helpers take the raw row and do their own interface
					// checks.
					return this.getGroupIcon(row);
				case EntityTypeEnum.User:
					return getUserIcon(row);
				case EntityTypeEnum.Channel:
					return getChannelIcon(row as IChannelPrivacyFormatter);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns a CSS class name rather than an icon, or null when no extra class applies,
		/// including when the row does not implement IUserIconFormatter.
		/// </summary>
		public string GetUserIconClassName(ColumnDefinition column, object cellValue, GridRowData row)
		{
			if (!column.HasIcon)
			{
				return null;
			}

			if (!(row is IUserIconFormatter userRow))
			{
				return null;
			}

			var icon = getUserIcon(row);

			// IsDeleted is nullable, so only an explicit true selects the deleted variant.
			if (icon == HtmlIconsEnum.SecurityGroup && userRow.PrincipalType.IsAadGroupWithConnectedSiteType())
			{
				return userRow.IsDeleted == true
					? "deleted-security-group"
					: "security-group";
			}

			if (icon == HtmlIconsEnum.SharePointGroup && userRow.ArtificialGroupType == ArtificialGroupTypeEnum.PermissionsSummary)
			{
				return "custom-group-members";
			}

			// The inactive check runs before the external check, so a deleted external user gets
			// "inactive-user".
			if (icon == HtmlIconsEnum.User)
			{
				// A null SignInEnabled is not treated as disabled, because only an explicit false
				// matches.
				if (userRow.SignInEnabled == false || userRow.IsDeleted == true)
				{
					return "inactive-user";
				}
				if (userRow.IsExternalUser)
				{
					return "external-user";
				}
			}

			return null;
		}

		private HtmlIconsEnum? getSharePointObjectIcon(ISpObjectIconFormatter row)
		{
			// Groups list templates into three families, each with a broken variant for unique
			// permissions; any other or missing template falls back to the plain list icon. For
			// example, EventsList with isUnique true gives CalendarBroken.
			HtmlIconsEnum? getListIconType(SharePointListTemplateTypeEnum? templateType, bool isUnique)
			{
				if (templateType.HasValue)
				{
					switch (templateType)
					{
						case SharePointListTemplateTypeEnum.DocumentLibrary:
						case SharePointListTemplateTypeEnum.PictureLibrary:
						case SharePointListTemplateTypeEnum.DataSources:
						case SharePointListTemplateTypeEnum.XmlForm:
						case SharePointListTemplateTypeEnum.NoCodeWorkflows:
						case SharePointListTemplateTypeEnum.WorkflowProcess:
						case SharePointListTemplateTypeEnum.WebPageLibrary:
						case SharePointListTemplateTypeEnum.NoCodePublic:
						case SharePointListTemplateTypeEnum.DataConnectionLibrary:
						case SharePointListTemplateTypeEnum.MaintenanceLogs:
						case SharePointListTemplateTypeEnum.HomePageLibrary:
						case SharePointListTemplateTypeEnum.ReportLibrary:
						case SharePointListTemplateTypeEnum.MySiteDocumentLibrary:
						case SharePointListTemplateTypeEnum.PagesLibrary:
						case SharePointListTemplateTypeEnum.AssetLibrary:
							return isUnique ? HtmlIconsEnum.DocumentLibraryBroken : HtmlIconsEnum.DocumentLibrary;
						case SharePointListTemplateTypeEnum.EventsList:
							return isUnique ? HtmlIconsEnum.CalendarBroken : HtmlIconsEnum.Calendar;
						case SharePointListTemplateTypeEnum.TasksList:
						case SharePointListTemplateTypeEnum.ProjectTasksList:
							return isUnique ? HtmlIconsEnum.TaskBroken : HtmlIconsEnum.Task;
					}
				}
				return isUnique ? HtmlIconsEnum.ListBroken : HtmlIconsEnum.List;
			}

			if (row != null)
			{
				switch (row.SharePointObjectType)
				{
					case SharePointObjectTypeEnum.SiteCollection:
						// The row is passed on as a site formatter. Site collections and root webs
						// therefore get a site icon, and IsUnique is ignored for them.
						return this.getSiteIconType(row);
					case SharePointObjectTypeEnum.Web:
						return row.IsRootWeb ? this.getSiteIconType(row) : (row.IsUnique ? HtmlIconsEnum.SubsiteBroken : HtmlIconsEnum.Subsite);
					case SharePointObjectTypeEnum.List:
						return getListIconType(row.ListTemplateType, row.IsUnique);
					case SharePointObjectTypeEnum.ListItem:
						return row.IsUnique ? HtmlIconsEnum.IconBroken : HtmlIconsEnum.Icon;
					case SharePointObjectTypeEnum.File:
						return row.IsUnique ? HtmlIconsEnum.FileUniquePermissions : HtmlIconsEnum.File;
				}
			}
			// Unlisted object types and a null row both give no icon.
			return null;
		}

		private HtmlIconsEnum? getSiteIconType(ISiteIconFormatter row)
		{
			if (row == null)
			{
				return null;
			}

			switch (row.SiteType)
			{
				case SiteTypeEnum.SiteCollection:
					return HtmlIconsEnum.SiteCollection;
				case SiteTypeEnum.Group:
					return HtmlIconsEnum.GroupSite;
				case SiteTypeEnum.MySite:
					return HtmlIconsEnum.OneDrive;
				case SiteTypeEnum.Team:
					return HtmlIconsEnum.TeamGroup;
				case SiteTypeEnum.PrivateChannel:
					return HtmlIconsEnum.PrivateChannel;
			}

			// Unlisted site types fall back to SiteCollection, so only a null row yields null.
			return HtmlIconsEnum.SiteCollection;
		}

		/// <summary>
		/// Always returns an icon: O365 and unknown group types both map to SecurityGroup.
		/// </summary>
		private HtmlIconsEnum getSecurityGroupIcon(SecurityGroupTypeEnum groupType)
		{
			switch (groupType)
			{
				case SecurityGroupTypeEnum.DistributionList:
					return HtmlIconsEnum.DistributionList;
				case SecurityGroupTypeEnum.MailEnabledSecurityGroup:
					return HtmlIconsEnum.MailEnabledSecurity;
				case SecurityGroupTypeEnum.SecurityGroup:
				case SecurityGroupTypeEnum.O365:
					return HtmlIconsEnum.SecurityGroup;
				default:
					return HtmlIconsEnum.SecurityGroup;
			}
		}

		private HtmlIconsEnum? getUserIcon(GridRowData row)
		{
			if (!(row is IUserIconFormatter))
			{
				return null;
			}

			var gridRow = row as IUserIconFormatter;
			switch (gridRow.PrincipalType)
			{
				case PrincipalTypeEnum.User:
					return HtmlIconsEnum.User;
				case PrincipalTypeEnum.DistributionList:
				case PrincipalTypeEnum.O365Group:
					return HtmlIconsEnum.SecurityGroup;
				case PrincipalTypeEnum.SecurityGroup:
				{
					// A security group row without the group type interface still gets the generic
					// security group icon.
					if (!(row is ISecurityGroupTypeFormatter userRow))
					{
						return HtmlIconsEnum.SecurityGroup;
					}

					return this.getSecurityGroupIcon(userRow.GroupType);
				}
				case PrincipalTypeEnum.RoleDefinition:
					return HtmlIconsEnum.AdminRole;
				case PrincipalTypeEnum.SharePointGroup:
				{
					var userRow = row as IUserIconFormatter;
					// Artificial types not listed here, such as PermissionsSummary, keep the
					// SharePointGroup icon; GetUserIconClassName then refines it.
					if (userRow.ArtificialGroupType != null)
					{
						switch (userRow.ArtificialGroupType)
						{
							case ArtificialGroupTypeEnum.SiteAdmins:
								return HtmlIconsEnum.SiteAdmins;
							case ArtificialGroupTypeEnum.SharingLinks:
								return HtmlIconsEnum.SharingLinks;
							case ArtificialGroupTypeEnum.SameAsParent:
								return HtmlIconsEnum.SpecialGroupSameAsParent;
						}
					}
					return HtmlIconsEnum.SharePointGroup;
				}
			}
			// Any other principal type, for example a null PrincipalType, gives no icon.
			return null;
		}

		private HtmlIconsEnum? getGroupIcon(GridRowData row)
		{
			if (row == null)
			{
				return null;
			}

			// Site rows are checked first, and IsGroup decides between the team icon and the site
			// collection icon.
			if (row is ISiteIconFormatter)
			{
				return (row as ISiteIconFormatter).SiteType.IsGroup()
					? HtmlIconsEnum.TeamGroup
					: HtmlIconsEnum.SiteCollection;
			}

			var gridRow = row as IGroupTypeFormatter;

			if (gridRow == null)
			{
				// Rows with no group interface still get a default security group icon rather than
				// null.
				return HtmlIconsEnum.SecurityGroup;
			}


			// When a site type is present, it takes precedence over the group type.
			if (gridRow.SiteType.HasValue)
			{
				return gridRow.SiteType.Value.IsGroup()
					? HtmlIconsEnum.TeamGroup
					: HtmlIconsEnum.SiteCollection;
			}

			return this.getSecurityGroupIcon(gridRow.GroupType);
		}

		private HtmlIconsEnum? getChannelIcon(IChannelPrivacyFormatter row)
		{
			// Only private channels get an icon; a null row or any other privacy value gives null.
			return row?.ChannelPrivacy == ChannelPrivacyEnum.Private
				? HtmlIconsEnum.PrivateChannel
				: (HtmlIconsEnum?)null;
		}
	}
}
