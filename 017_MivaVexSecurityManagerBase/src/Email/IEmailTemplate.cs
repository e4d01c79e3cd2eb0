/*
 * An email template with a name that builds its content through a template provider.
 */
namespace MivaVex.SecurityManager.Base.Email
{
    public interface IEmailTemplate
    {
        string TemplateName { get; }
        string GenerateEmailContent(IEmailTemplateProvider templateProvider);
    }
}
