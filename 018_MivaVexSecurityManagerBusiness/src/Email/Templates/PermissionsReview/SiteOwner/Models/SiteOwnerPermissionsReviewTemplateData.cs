/*
 * Holds data for the site-owner permissions-review email: the recipient's display name, the review
 * date, the review link and the branding, on top of the inherited summary counts.
 */
using System;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models
{
	public class SiteOwnerPermissionsReviewTemplateData : PermissionsReviewSummaryCountsTemplateData
	{
		public string UserDisplayName { get; set; }
		public DateTime ReviewDate { get; set; }
    public string ReviewNowLink { get; set; }
    public SiteOwnerPermissionsReviewEmailCustomizationOptions CustomizationOptions { get; set; }
    
		/// <summary>
		/// Creates empty customization options so the template's reads of BannerUrl, LogoUrl and
		/// CustomMessage do not hit null.
		/// </summary>
		public SiteOwnerPermissionsReviewTemplateData() : base()
		{
			CustomizationOptions = new SiteOwnerPermissionsReviewEmailCustomizationOptions();
		}
	}
}
