/*
 * Carries the logo URL that policy violation emails show, or hide when it is empty.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.Policies
{
    public class PolicyViolationEmailCustomizationOptions
    {
        public string LogoUrl { get; set; }
    }
}
