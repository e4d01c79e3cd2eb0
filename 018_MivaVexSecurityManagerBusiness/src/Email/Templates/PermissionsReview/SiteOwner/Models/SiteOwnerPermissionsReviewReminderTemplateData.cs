/*
 * Holds per-owner data for a permissions-review reminder: the recipient, the due date, the review
 * link and the branding, plus the inherited summary counts, which the reminder service fills task
 * by task.
 */
using System;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models
{
	public class SiteOwnerPermissionsReviewReminderTemplateData : PermissionsReviewSummaryCountsTemplateData
	{
		public int SiteOwnerId { get; set; }
		public string SiteOwnerName { get; set; }
		public string SiteOwnerEmail { get; set; }
		public DateTime ReviewDate { get; set; }
		public string ReviewNowLink { get; set; }
		public SiteOwnerPermissionsReviewEmailCustomizationOptions CustomizationOptions { get; set; }

		/// <summary>
		/// Starts with empty customization options so the template can read them without a null
		/// check.
		/// </summary>
		public SiteOwnerPermissionsReviewReminderTemplateData() : base()
		{
			CustomizationOptions = new SiteOwnerPermissionsReviewEmailCustomizationOptions();
		}
	}
}
