/*
 * Looks up an email template's text by template name.
 */
namespace MivaVex.SecurityManager.Base.Email
{
    public interface IEmailTemplateProvider
    {
        string GetEmailTemplate(string templateName);
    }
}
