/*
 * Renders the site-owner permissions-review email by filling its own HTML file from
 * SiteOwnerPermissionsReviewTemplateData, with the same branding and hide placeholders as the
 * reminder template.
 */
using System.Net;
using System.Text;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner.Models;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner
{
	public class SiteOwnerPermissionsReviewTemplate : PermissionsReviewSummaryCountsTemplateBase
	{
		public SiteOwnerPermissionsReviewTemplateData Data { get; }

		public SiteOwnerPermissionsReviewTemplate(SiteOwnerPermissionsReviewTemplateData data)
		{
			Data = data;
		}

		public override string TemplateName => "SiteOwnerPermissionsReviewTemplate.html";
		protected override PermissionsReviewSummaryCountsTemplateData _data => Data;
		protected override bool _shouldHideTiles => true;

		/// <summary>
		/// ReviewDate is formatted as stored, with no local conversion, so the caller decides its
		/// time zone. The chain works because each StringBuilder.Replace returns the same builder.
		/// </summary>
		protected override StringBuilder templateToStringBuilder(IEmailTemplateProvider templateProvider)
		{
			return GetTemplateTextFromFile(templateProvider)
				.Replace("{userDisplayName}", WebUtility.HtmlEncode(Data.UserDisplayName))
        .Replace("{reviewDate}", Data.ReviewDate.ToShortDateString())
				.Replace("{reviewNowLink}", Data.ReviewNowLink)
				.Replace("{bannerUrl}", Data.CustomizationOptions.BannerUrl)
				.Replace("{hideBanner}", string.IsNullOrEmpty(Data.CustomizationOptions.BannerUrl).ToString())
				.Replace("{logoUrl}", Data.CustomizationOptions.LogoUrl)
				.Replace("{hideLogo}", string.IsNullOrEmpty(Data.CustomizationOptions.LogoUrl).ToString())
				.Replace("{customMessage}", Data.CustomizationOptions.CustomMessage)
				.Replace("{hideCustomMessage}", string.IsNullOrEmpty(Data.CustomizationOptions.CustomMessage).ToString());
		}
	}
}
