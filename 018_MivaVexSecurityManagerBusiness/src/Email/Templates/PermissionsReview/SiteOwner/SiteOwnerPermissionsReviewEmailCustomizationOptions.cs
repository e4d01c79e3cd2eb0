/*
 * Carries the logo, banner and custom message taken from tenant settings; one instance is shared
 * by each site-owner email in a send.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner
{
    public class SiteOwnerPermissionsReviewEmailCustomizationOptions
    {
        public string LogoUrl { get; set; }

        public string BannerUrl { get; set; }

        public string CustomMessage { get; set; }
    }
}
