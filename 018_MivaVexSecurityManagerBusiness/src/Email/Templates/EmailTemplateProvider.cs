using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Email.Templates
{
  /// <summary>
  /// Loads templates from file storage, falling back to the host's HtmlTemplates folder. Results
  /// are cached for the lifetime of the instance.
  /// </summary>
  public class EmailTemplateProvider : IEmailTemplateProvider
  {
    private const string EmailTemplatesFolder = "emailTemplates";

    private readonly IFileStorageRepository _azureFileStorageRepository;
    private readonly Dictionary<string, string> _templateCache = new Dictionary<string, string>();

    public EmailTemplateProvider(IFileStorageRepository fileStorageRepository)
    {
      _azureFileStorageRepository = fileStorageRepository;
    }

    /// <summary>
    /// Gets the path of the template file from the host directory.
    /// </summary>
    /// <param name="templateName">Name of the template.</param>
    private string getTemplatePath(string templateName)
    {
      return Path.Combine(AppProperties.HostBinFolder, "Email", "HtmlTemplates", templateName);
    }

    /// <summary>
    /// Gets the email template from file storage, falling back to the template file in the host directory.
    /// </summary>
    /// <param name="templateName">Name of the template.</param>
    public string GetEmailTemplate(string templateName)
    {
      // for the most part, the templates do not change, so as a minor optimization, cache them
      if (_templateCache.ContainsKey(templateName) && _templateCache[templateName] != null)
      {
        return _templateCache[templateName];
      }

      try
      {
        // The async storage calls are blocked on synchronously.
        if (_azureFileStorageRepository.FileExists(templateName, EmailTemplatesFolder).GetAwaiter().GetResult())
        {
          string fileContents = _azureFileStorageRepository.ReadAllText(templateName, EmailTemplatesFolder).GetAwaiter().GetResult();
          _templateCache[templateName] = fileContents;

          return fileContents;
        }
      }
      catch (Exception ex)
      {
        LogManager.WriteException(ex, "Error while reading e-mail template from azure storage: " + templateName, false);
      }

      var path = getTemplatePath(templateName);
      try
      {
        StringBuilder template = new StringBuilder();
        using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          using (StreamReader streamReader = new StreamReader(fileStream))
          {
            string readLine;
            // ReadLine drops line breaks, so a line break is appended after each line.
            // This keeps markup on adjacent lines separated.
            while ((readLine = streamReader.ReadLine()) != null)
            {
              template.AppendLine(readLine);
            }
          }
        }

				string content = template.ToString();
        _templateCache[templateName] = content;

        return content;
      }
      catch (Exception ex)
      {
        LogManager.WriteException(ex, "Error while reading e-mail template: " + templateName, false);
        return string.Empty;
      }
    }
   }
}
