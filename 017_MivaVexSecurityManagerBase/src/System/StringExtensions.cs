/*
 * String helpers for URL equality and type checks, SecureString conversion, first-letter casing,
 * e-mail pattern checks, comparison-aware Contains, and splitting PascalCase text into words.
 */
using System.Net;
using System.Security;
using System.Text.RegularExpressions;

namespace System
{
    public static class StringExtensions
    {
        public static bool CompareUrls(this string url1, string url2)
        {
            if (url1 == null || url2 == null)
            {
                return false;
            }

            try
            {
                var uri1 = new Uri(url1.ToLower().TrimEnd('/'));
                var uri2 = new Uri(url2.ToLower().TrimEnd('/'));

                if (uri1 == uri2)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }
        public static SecureString ToSecureString(this string password)
        {
            var credentials = new NetworkCredential(string.Empty, password);
            return credentials.SecurePassword;
        }

        public static string FirstCharToLower(this string expression)
        {
            // Empty or null input throws, because index 0 is read unconditionally; the same holds
            // for FirstCharToUpper.
            return char.ToLowerInvariant(expression[0]) + expression.Substring(1);
        }

        public static string FirstCharToUpper(this string expression)
        {
            return char.ToUpperInvariant(expression[0]) + expression.Substring(1);
        }

        public static bool IsValidMail(this string str)
        {
            if (str == null)
                return false;

            // Requires a dot-separated domain that ends in a label of two or more word characters,
            // so a host without any dot fails.
            var regex =
                @"(^([\w.%+-]+)@([\w-]+\.)+([\w]{2,})$)";

            var emailValidator = new Regex(regex);

            return emailValidator.IsMatch(str);
        }

        public static bool Contains(this string instance, string value, StringComparison comparison)
        {
            if (instance == null || value == null)
                return false;

            return instance.IndexOf(value, comparison) != -1;
        }

        public static bool IsPersonalSiteUrl(this string url)
        {
            var uriResult = Uri.TryCreate(url, UriKind.Absolute, out Uri uri);

            // Needs an absolute http or https URL whose text contains the case-sensitive substring
            // "-my.sharepoint" anywhere.
            return uriResult && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && url.Contains("-my.sharepoint");
        }

        public static string SplitByCase(this string stringValue)
        {
            // Splits before an uppercase letter that is followed by a non-uppercase character:
            // "HtmlPageView" gives "Html Page View", "HTMLPage" gives "HTML Page", and "IsURL"
            // stays unchanged.
            return string.Join(" ", Regex.Split(stringValue, pattern: "(?<!^)(?=[A-Z](?![A-Z]|$))"));
        }
    }
}
