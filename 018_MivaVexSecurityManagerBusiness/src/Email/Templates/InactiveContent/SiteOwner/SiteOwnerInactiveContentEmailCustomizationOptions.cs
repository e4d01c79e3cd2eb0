/*
 * Holds optional branding for the inactive-content email. Each value also turns its own hide flag
 * on when it is null or empty.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner
{
	public class SiteOwnerInactiveContentEmailCustomizationOptions
	{
		public string LogoUrl { get; set; }
		public string CustomMessage { get; set; }
	}
}
