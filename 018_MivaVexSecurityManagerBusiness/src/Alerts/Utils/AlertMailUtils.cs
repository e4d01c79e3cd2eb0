using System;
using System.Net;

namespace MivaVex.SecurityManager.Business.Alerts.Utils
{
    public class AlertMailUtils
    {
        /// currently, outlook and gmail are the most important targets, so we will be less-effective with other email providers
        public static string TransformUsername(string originalUsername)
        {
            // The hidden apostrophes around the name show nothing but break up the text, together
            // with transformMailChars, so mail clients are less likely to auto-link the username.
            return "<font style=\"display: none;\">'</font>" + 
                   transformMailChars(WebUtility.HtmlEncode(originalUsername)) + 
                   "<font style=\"display: none;\">'</font>";
        }

        public static string TransformDetailsWithCustomMarkup(string detailsWithMarkup)
        {
            // The whole text is HTML-encoded first, so the encoded <user> tags are the ones
            // replaced with hidden markers; unencoded tags would already have been escaped.
            return transformMailChars(WebUtility.HtmlEncode(detailsWithMarkup))
                .Replace(WebUtility.HtmlEncode("<user>"), "<font style=\"display: none;\" >'</font>")
                .Replace(WebUtility.HtmlEncode("</user>"), "<font style=\"display: none;\">'</font>");
        }

        /// currently, outlook and gmail are the most important targets, so we will be less-effective with other email providers
        protected static string transformMailChars(string original)
        {
            /* 
             * 1) Outlook will, strangely, ignore @ markup, so we transform it to &#64;
             * 2) Gmail will ignore . markup, so we transform it to &#46;
             * 
             * These two are finding most ways to transform text, but ignore a lot of characters when coupled, e.g. " some@mail.com"
             * without this there would be a lot more columns to transform these characters
             */
            return original.Replace("@", "<span>&#64;</span>")
                           .Replace(".", "<span>&#46;</span>");
        }

        /// <summary>
        /// Wraps a name for TransformDetailsWithCustomMarkup; RemoveCustomMarkupForUsernames strips
        /// these tags back out for plain text.
        /// </summary>
        public static string AddCustomMarkupForUsername(string username)
        {
            return "<user>" + username + "</user>";
        }

        public static string RemoveCustomMarkupForUsernames(string textWithUsernames)
        {
            return textWithUsernames.Replace("<user>", "")
                                    .Replace("</user>", "");
        }
    }
}
