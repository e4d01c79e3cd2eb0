/*
 * Holds the values that the inactive-content service computes for one site owner and one inactive
 * item, which the template then writes into its HTML placeholders.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models
{
	public class SiteOwnerInactiveContentTemplateData
	{
		public string EmailTitle { get; set; }
		public string FirstParagraph { get; set; }
		public string SiteOwnerDisplayName { get; set; }
		public string SiteOwnerEmail { get; set; }
		public string InactiveItemName { get; set; }
		public string InactiveItemType { get; set; }
		public string InactiveResourceIconURL { get; set; }
		public int InactiveContentThreshold { get; set; }
		public string InactiveContentDetailsLink { get; set; }
		public string KeepActionLink { get; set; }
		public string ArchiveActionLink { get; set; }
		public string DeleteActionLink { get; set; }
		/// <summary>
		/// Each Hide flag is true when the supportedActions given to the service lack that action.
		/// The template writes it as the text "True" or "False".
		/// </summary>
		public bool HideKeepAction { get; set; }
		public bool HideArchiveAction { get; set; }
		public bool HideDeleteAction { get; set; }
		/// <summary>
		/// The template reads LogoUrl and CustomMessage from this object without a null check, so
		/// it must be set before rendering.
		/// </summary>
		public SiteOwnerInactiveContentEmailCustomizationOptions CustomizationOptions { get; set; }
	}
}
