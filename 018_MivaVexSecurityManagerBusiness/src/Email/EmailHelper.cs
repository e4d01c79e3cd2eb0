/*
 * Builds absolute links into the web application from the configured host name and port, and
 * formats text so it does not wrap in email bodies. Each link call creates a fresh options service
 * and synchronously waits on its host and port lookups.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Repository;

namespace MivaVex.SecurityManager.Business.Email
{
    public class EmailHelper
    {
        /// <summary>
        /// Joins the parts with slashes after the hash route; for a host value H, port 8080 and
        /// parts "tasks","5" the result is "H:8080/#/tasks/5".
        /// </summary>
        public static string CreateLinkToPoint(params string[] urlParts)
        {
            var configuredHostName = OptionIDEnum.WebAppHostName;

            var url = new StringBuilder();
            
            var service = globalOptionsService();
            url.Append(service.GetOption_String(configuredHostName).GetAwaiter().GetResult());

            url.Append(":");
            url.Append(service.GetOption_Integer(OptionIDEnum.WebAppPort).GetAwaiter().GetResult());
            url.Append("/#/");
            url.Append(string.Join("/", urlParts));


            return url.ToString();
        }

        /// <summary>
        /// Leading and trailing slashes on relativePath are trimmed before one slash is added, so
        /// "/tasks/" becomes "/tasks"; a query mark is always appended, even when searchParams is
        /// empty.
        /// </summary>
        public static string CreateLinkToPoint(string relativePath, NameValueCollection searchParams)
        {
            var service = globalOptionsService();
            var url = $"{service.GetOption_String(OptionIDEnum.WebAppHostName).GetAwaiter().GetResult()}:{service.GetOption_Integer(OptionIDEnum.WebAppPort).GetAwaiter().GetResult()}/#";

            url += "/" + relativePath.Trim('/');

            // The collection returned here URL-encodes its pairs as key=value joined by ampersands
            // when turned into a string.
            var searchParamsHttpReadyString = HttpUtility.ParseQueryString(String.Empty);

            foreach (var key in searchParams)
            {
                searchParamsHttpReadyString.Add(key.ToString(), searchParams[key.ToString()]);
            }

            return $"{url}?{searchParamsHttpReadyString}";
        }
        
        /// <summary>
        /// Swaps spaces for no-break spaces and hyphens for non-breaking hyphens so the text stays
        /// on one line.
        /// </summary>
        public static string NonbreakingString(string text)
        {
            return text.Replace(' ', '\u00A0').Replace('-', '‑');
        }

        /// <summary>
        /// A new service and repository, with a freshly configured mapper, are built on every call;
        /// nothing is cached between links.
        /// </summary>
        private static Business.Services.Implementations.GlobalOptionsService globalOptionsService()
        {
            return new Business.Services.Implementations.GlobalOptionsService(new GlobalOptionsRepository(AutoMapperConfig.ConfigureMapper()), new DefaultDateTimeProvider());
        }
    }
}
