using MivaVex.SecurityManager.Base;

namespace MivaVex.SecurityManager.Business
{
    /// <summary>
    /// Addresses of the maker's pages and of the images that the emails show.
    /// </summary>
    public static class AppLinks
    {
        private static string EmailImagesBaseUrl => $"https://downloads.example/point/email/v{AppProperties.ApplicationVersion.Major}";

        public static string HOME_URL => AppConstants.ApplicationURL;
        public static string CONTACT_US_URL => $"{AppConstants.CompanyBaseURL}/contact";
        public static string PRIVACY_POLICY_URL => $"{AppConstants.CompanyBaseURL}/privacy-policy";
        public static string TERMS_OF_SERVICE_URL => $"{AppConstants.CompanyBaseURL}/terms-of-service";

        public static string HEADER_IMAGE_URL => $"{EmailImagesBaseUrl}/header.png";
        public static string SITES_ICON_URL => $"{EmailImagesBaseUrl}/sites.png";
        public static string ONEDRIVE_ICON_URL => $"{EmailImagesBaseUrl}/onedrive.png";
        public static string GROUPS_ICON_URL => $"{EmailImagesBaseUrl}/groups.png";
        public static string TEAMS_ICON_URL => $"{EmailImagesBaseUrl}/teams.png";
        public static string USER_ICON_URL => $"{EmailImagesBaseUrl}/user.png";
    }
}
