/*
 * Renders the inactive-content email by loading the HTML file named by TemplateName and replacing
 * each {placeholder} with a field of Data. The subject, the owner's name and the item name are
 * HTML-encoded. The paragraph, the links and the customization values are inserted as they are.
 * PreviewTemplate runs the same rendering, then turns the HIDEIF markers into shown or hidden div
 * wrappers and disables link clicks with a style block.
 */
using System.Net;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models;

namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner
{
	public class SiteOwnerInactiveContentTemplate : BaseEmailTemplate
	{
		public SiteOwnerInactiveContentTemplateData Data { get; }

		public SiteOwnerInactiveContentTemplate(SiteOwnerInactiveContentTemplateData data)
		{
			Data = data;
		}

		public override string TemplateName => "SiteOwnerInactiveContentTemplate.html";

		/// <summary>
		/// StringBuilder.Replace swaps every occurrence, so a placeholder used several times in the
		/// file is filled everywhere. FirstParagraph is not encoded because encoding would escape
		/// its &lt;b&gt; tags. The bool fields render as "True" or "False".
		/// </summary>
		protected override string templateToString(IEmailTemplateProvider templateProvider)
		{
			var templateFileContentStringBuilder = GetTemplateTextFromFile(templateProvider);

			return templateFileContentStringBuilder.Replace("{emailTitle}", WebUtility.HtmlEncode(Data.EmailTitle))
				.Replace("{firstParagraph}", Data.FirstParagraph)
				.Replace("{userDisplayName}", WebUtility.HtmlEncode(Data.SiteOwnerDisplayName))
				.Replace("{inactiveItemName}", WebUtility.HtmlEncode(Data.InactiveItemName))
				.Replace("{inactiveItemType}", Data.InactiveItemType)
				.Replace("{inactiveContentThreshold}", Data.InactiveContentThreshold.ToString())
				.Replace("{inactiveResourceIconURL}", Data.InactiveResourceIconURL)
				.Replace("{inactiveContentDetailsLink}", Data.InactiveContentDetailsLink)
				.Replace("{keepActionLink}", Data.KeepActionLink)
				.Replace("{archiveActionLink}", Data.ArchiveActionLink)
				.Replace("{deleteActionLink}", Data.DeleteActionLink)
				.Replace("{hideKeepAction}", Data.HideKeepAction.ToString())
				.Replace("{hideArchiveAction}", Data.HideArchiveAction.ToString())
				.Replace("{hideDeleteAction}", Data.HideDeleteAction.ToString())
				.Replace("{logoUrl}", Data.CustomizationOptions.LogoUrl)
				.Replace("{hideLogo}", string.IsNullOrEmpty(Data.CustomizationOptions.LogoUrl).ToString())
				.Replace("{customMessage}", Data.CustomizationOptions.CustomMessage)
				.Replace("{hideCustomMessage}", string.IsNullOrEmpty(Data.CustomizationOptions.CustomMessage).ToString())
				.ToString();
		}

		/// <summary>
		/// Replaces "&lt;!-- HIDEIF True --&gt;" with a hidden div and the False form with an
		/// inline div, closing both at END HIDEIF, so the "True"/"False" text written by the hide
		/// flags decides what the preview shows. The style injected before &lt;/head&gt; turns off
		/// pointer events on anchors, so preview links cannot be clicked.
		/// </summary>
		public override string PreviewTemplate(IEmailTemplateProvider templateProvider)
		{
			return templateToString(templateProvider)
				.Replace("<!-- HIDEIF True -->", "<div style=\"display: none\">")
				.Replace("<!-- HIDEIF False -->", "<div style=\"display: inline\">")
				.Replace("<!-- END HIDEIF -->", "</div>")
				.Replace("</head>", "<style>\r\n a {\r\n    pointer-events:none;\r\n}\r\n</style> \r\n </head>");
		}
	}
}
