/*
 * Supplies the shared rendering pipeline for email templates. A subclass names its template file
 * and fills placeholders in templateToString, and GenerateEmailContent then strips HIDEIF sections
 * from the result. Subclasses drive those sections by replacing placeholders with bool.ToString(),
 * which writes True or False into the HIDEIF markers.
 */
using System.Text;
using System.Text.RegularExpressions;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Email.Templates
{
  public abstract class BaseEmailTemplate : IEmailTemplate
  {

    public abstract string TemplateName { get; }

    protected BaseEmailTemplate()
    {
    }

    /// <summary>
    /// Generates the email content.
    /// </summary>
    public string GenerateEmailContent(IEmailTemplateProvider templateProvider)
    {
      var emailBody = templateToString(templateProvider);

      //Regex to hide sections the based on rule 
      const string hideRX = @"<!--\s*HIDEIF\s*(?<hide>True|False)\s*-->(?<content>[\w\W]*?)<!--\s*END\s*HIDEIF\s*-->";
      var hideEngine = new Regex(hideRX, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
      // A block marked True is removed together with its markers; one marked False keeps only its
      // inner content. The lazy match ends each block at the first END HIDEIF marker after it.
      var notificationBody = hideEngine.Replace(emailBody, match =>
                                                      {
                                                        return bool.Parse(match.Groups["hide"].Value)
                                                          ? string.Empty
                                                          : match.Groups["content"].Value;
                                                      });
      return notificationBody;
    }

    protected abstract string templateToString(IEmailTemplateProvider templateProvider);

    /// <summary>
    /// Gets the template text from the template provider. 
    /// </summary>
    public StringBuilder GetTemplateTextFromFile(IEmailTemplateProvider templateProvider)
    {
      // A new builder is made from the provider's string, so the placeholder replacements in
      // subclasses work on a copy and never alter what the provider returns on later calls.
      string templateFile = templateProvider.GetEmailTemplate(TemplateName);
      return new StringBuilder(templateFile);
    }

    public virtual string PreviewTemplate(IEmailTemplateProvider templateProvider)
    {
      // Inserts a style rule that disables link clicks just before the closing head tag; content
      // without that tag comes back as generated.
      return GenerateEmailContent(templateProvider).Replace(@"</head>", "<style>\r\n a {\r\n    pointer-events:none;\r\n}\r\n</style> \r\n </head>");
    }
   
  }
}
