/*
 * Renders the permissions-review reminder email for one site owner by filling the HTML file's
 * placeholders from Data, alongside the summary-count handling it inherits. The owner's name is
 * HTML-encoded, while the link and the customization values go in as they are. Each hide
 * placeholder becomes "True" when its value is null or empty.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models;
using System.Net;
using System.Text;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner
{
	public class SiteOwnerPermissionsReviewReminderTemplate : PermissionsReviewSummaryCountsTemplateBase
	{
		public SiteOwnerPermissionsReviewReminderTemplateData Data { get; }

		public SiteOwnerPermissionsReviewReminderTemplate(SiteOwnerPermissionsReviewReminderTemplateData data)
		{
			Data = data;
		}

		public override string TemplateName => "SiteOwnerPermissionsReviewReminderTemplate.html";
		/// <summary>
		/// Gives the base class this same Data object, typed as the summary-count data.
		/// </summary>
		protected override PermissionsReviewSummaryCountsTemplateData _data => Data;
		protected override bool _shouldHideTiles => true;

		/// <summary>
		/// Edits the builder returned by GetTemplateTextFromFile in place and returns that same
		/// builder.
		/// </summary>
		protected override StringBuilder templateToStringBuilder(IEmailTemplateProvider templateProvider)
		{
			StringBuilder templateSb = GetTemplateTextFromFile(templateProvider);

			templateSb.Replace("{userDisplayName}", WebUtility.HtmlEncode(Data.SiteOwnerName));
			templateSb.Replace("{reviewDate}", Data.ReviewDate.ToLocalTime().ToShortDateString());
			templateSb.Replace("{reviewNowLink}", Data.ReviewNowLink);
			templateSb.Replace("{bannerUrl}", Data.CustomizationOptions.BannerUrl);
			templateSb.Replace("{hideBanner}", string.IsNullOrEmpty(Data.CustomizationOptions.BannerUrl).ToString());
			templateSb.Replace("{logoUrl}", Data.CustomizationOptions.LogoUrl);
			templateSb.Replace("{hideLogo}", string.IsNullOrEmpty(Data.CustomizationOptions.LogoUrl).ToString());
			templateSb.Replace("{customMessage}", Data.CustomizationOptions.CustomMessage);
			templateSb.Replace("{hideCustomMessage}", string.IsNullOrEmpty(Data.CustomizationOptions.CustomMessage).ToString());
			return templateSb;
		}
	}
}
