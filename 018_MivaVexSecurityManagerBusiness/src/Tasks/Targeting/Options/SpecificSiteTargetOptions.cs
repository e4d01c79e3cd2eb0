using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting.Options
{
	/// <summary>
	/// Options for tasks which target specific sites.
	/// </summary>
	[TypeScript]
	public class SpecificSiteTargetOptions
	{
		/// <summary>
		/// If new sites should be selected by default or not.
		/// </summary>
		[TypeScriptIsNullable]
		public bool? AutoSelectNewResources { get; set; }

		/// <summary>
		/// The site ID's this task is targeting
		/// </summary>
		public List<int> SiteIds { get; set; }
	}
}
