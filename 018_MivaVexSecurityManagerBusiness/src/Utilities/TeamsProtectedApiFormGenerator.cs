/*
 * Builds the ordered question-and-answer list for a request to enable protected Microsoft Teams
 * APIs, filling the answers from the current user, the given tenants and the web app host name,
 * with the rest as fixed text.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.SPO.AzureApplication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class TeamsProtectedApiFormGenerator
    {
        /// <summary>
        /// The tenants and user must not be null; an empty tenant list gives empty strings for the
        /// app id and tenant id answers.
        /// </summary>
        public static List<GenericQuestionAnswerDto> GetForm(List<TenantInfo> tenants,
            UserDto user, string webAppHostName)
        {
            // App ids are looked up per tenant from the AzureApplicationCertificateCache singleton
            // and joined with ", ", while the tenant ids are joined with ";" as their question
            // asks. The last entry has no Answer, so it stays at the default value of that
            // property.
            return new List<GenericQuestionAnswerDto>()
            {
                new GenericQuestionAnswerDto
                {
                    // Only the current user's email is filled in, even though the question allows
                    // several semicolon-separated addresses.
                    Question="Your email address and any others you want to list as an owner (semicolon separated)",
                    Answer=user.Email
                },
                new GenericQuestionAnswerDto
                {
                    Question="May we contact you about your app's use of non-protected APIs? (E.g. reliability issues, advanced notice of breaking changes, throttling, etc)",
                    Answer="Yes"
                },
                new GenericQuestionAnswerDto
                {
                    Question="Publisher name",
                    Answer="MivaVex"
                },
                new GenericQuestionAnswerDto
                {
                    Question="App name",
                    Answer="MivaVex Point"
                },
                new GenericQuestionAnswerDto
                {
                    Question="App id(s) to enable application permissions for",
                    Answer=String.Join(", ",tenants.Select(t=>AzureApplicationCertificateCache.Instance.GetAppServiceId(t.TenantId)))
                },
                new GenericQuestionAnswerDto
                {
                    Question="What does your app do? (2-3 sentences explaining to an admin who has never heard of your app what it is and why they want it)",
                    Answer="MivaVex Point is a web-based Microsoft 365 governance solution that gathers your entire Microsoft 365 inventory – SharePoint Online, Microsoft 365 Groups, OneDrive, and Microsoft Teams, letting you explore and govern it from a central place."
                },
                new GenericQuestionAnswerDto
                {
                    Question="Why does your app need read access to all messages in the tenant? (If you don't, you don't need protected APIs)",
                    Answer="MivaVex Point implements a Microsoft Teams life-cycle policy. In order to use this functionality we require access to all messages so we can detect inactive Microsoft Teams based on the date of the last message."
                },
                new GenericQuestionAnswerDto
                {
                    Question="Data retention - select one of these options",
                    Answer="This app will not make a copy of Microsoft Teams messages"
                },
                new GenericQuestionAnswerDto
                {
                    Question="What are the tenant ID's that this app needs to run in? (semicolon-separated. Put \"all\" if you're writing software for other organizations to use.)",
                    Answer=string.Join(";",tenants.Select(t=>t.TenantId))
                },
                new GenericQuestionAnswerDto
                {
                    Question="Does your organization own all those tenants? (if no, your answer above should be \"all\", or you should get the tenant owner to submit the request)",
                    Answer="Yes"
                },
                new GenericQuestionAnswerDto
                {
                    Question="What is the homepage URL registered for the appid? (Requests for multitenant access will be denied without this)",
                    Answer=webAppHostName
                },
                new GenericQuestionAnswerDto
                {
                    Question="Terms of service URL? (Requests for multitenant access will be denied without this)",
                    Answer=$"https://www.vendor.example/terms-of-use/"
                },
                new GenericQuestionAnswerDto
                {
                    Question="Privacy statement URL? (Requests for multitenant access will be denied without this)",
                    Answer=$"https://www.vendor.example/privacy-policy/"
                },
                new GenericQuestionAnswerDto
                {
                    Question="Anything else we need to know that doesn't fit in the above? "
                }
            };
        }
    }
}
