/*
 * Renders the test email template, inserting the logo URL and setting hideLogo to True when no URL
 * is set, so the base class removes that section.
 */
using System;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Email.Templates
{
  public class TestEmailTemplate : BaseEmailTemplate
  {
    public override string TemplateName
    {
      get { return "TestEmailTemplate.html"; }
    }
    public string LogoUrl { get; set; }
    public TestEmailTemplate()
    {
    }
    protected override string templateToString(IEmailTemplateProvider templateProvider)
    {
      return GetTemplateTextFromFile(templateProvider)
                .Replace("{logoUrl}", LogoUrl)
                .Replace(@"{hideLogo}", String.IsNullOrEmpty(LogoUrl).ToString())
                .ToString();
    }
  }
}
