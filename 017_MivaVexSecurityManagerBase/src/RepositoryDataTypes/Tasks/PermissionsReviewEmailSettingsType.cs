/*
 * Holds the banner URL and the custom message and subject for permissions-review emails.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewEmailSettingsType
    {
        public string EmailBannerUrl { get; set; }

        public string EmailCustomMessage { get; set; }

        public string EmailCustomSubject { get; set; }
    }
}
