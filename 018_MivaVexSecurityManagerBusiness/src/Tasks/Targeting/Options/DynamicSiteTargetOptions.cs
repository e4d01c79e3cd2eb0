using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site.Options.DynamicSiteTargeting;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting.Options
{
	/// <summary>
	/// Class representing the various options used to place targeting on sites to be included in this DL item.
	/// </summary>
	[TypeScript]
	public class DynamicSiteTargetOptions
	{
		/// <summary>
		/// If all site types are targeted.
		/// Assumes all site types if no sites selected.
		/// </summary>
		[TypeScriptIgnore]
		public bool AllSiteTypes { get => SelectedSiteTypes?.Any() != true; }

		/// <summary>
		/// The site types which are targeted
		/// Assumes all site types if no sites selected.
		/// </summary>
		public List<SiteTypeEnum> SelectedSiteTypes { get; set; }

		/// <summary>
		/// If to place task targeting on only Sites with External Sharing
		/// </summary>
		[TypeScriptIsNullable]
		public bool? OnlySitesWithExternalSharing { get; set; }

		/// <summary>
		/// If to place task targeting on only Active Sites
		/// </summary>
		[TypeScriptIsNullable]
		public bool? OnlyActiveSites { get; set; }

		/// <summary>
		/// If to place task targeting on only Inactive Sites (opposite of Active).
		/// </summary>
		[TypeScriptIsNullable]
		public bool? OnlyInactiveSites { get; set; }
	}
}
