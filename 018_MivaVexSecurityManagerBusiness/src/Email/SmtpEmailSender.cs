/*
 * Builds a System.Net.Mail message from a MessageDataDTO and sends it over SMTP, taking server,
 * port, sender, credentials and encryption from the SMTP part of the email settings. The HTML body
 * comes from the message's template, recipients from the semicolon-separated SendTo string, and
 * attachments from stored export files plus caller-supplied streams. All of this runs inside one
 * using block, so the message and its attachments are released after sending.
 */
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;

namespace MivaVex.SecurityManager.Business.Email
{
  public class SmtpEmailSender : BaseConcreteEmailSender
  {
    private readonly IFileStorageRepository _fileStorageRepository;

    public SmtpEmailSender(EmailSettingsDto emailSettings, IFileStorageRepository fileStorageRepository, IEmailTemplateProvider emailTemplateProvider)

            : base(emailSettings, emailTemplateProvider)
    {
            _fileStorageRepository = fileStorageRepository;
    }
    public override async Task SendEmailAsync(MessageDataDTO messageData, EmailPriorityEnum priority = EmailPriorityEnum.Normal)
    {
      var message = new MailMessage
      {
        Subject = messageData.Subject,
        Body = messageData.EmailTemplate.GenerateEmailContent(_emailTemplateProvider),
                IsBodyHtml = true
      };

      // Disposing the MailMessage also disposes its attachments and the streams they wrap,
      // including the downloaded export files, which are not disposed anywhere else.
      using (message)
      {
        var emailTo = messageData.SendTo.Split(';');

        foreach (var email in emailTo)
        {
          // Entries are trimmed and empty ones skipped, so a trailing semicolon adds nothing; a
          // non-empty entry that is not a valid address makes MailAddress throw before anything is
          // sent.
          var recipentemail = email.Trim();
          if (!string.IsNullOrEmpty(recipentemail))
          {
            message.To.Add(new MailAddress(recipentemail));
          }
        }

        if (messageData.AttachmentData != null)
        {
          foreach (var attachmentData in messageData.AttachmentData)
          {
            var fileKey = attachmentData.ReportKey;

            bool fileExists = await _fileStorageRepository.FileExists(fileKey, AppConstants.ExportFolderName);

            // A missing export file is skipped silently; the downloaded stream is handed to the
            // attachment as is and read when the message is sent.
            if (fileExists)
            {
              var fileStream = await _fileStorageRepository.DownloadFile(fileKey, AppConstants.ExportFolderName);
              message.Attachments.Add(new Attachment(fileStream, attachmentData.ReportName));
            }
          }
        }

        if(messageData.EmailAttachments != null)
        {
          foreach(var emailAttachmentData in messageData.EmailAttachments)
          {
            // The MIME type is derived from the file name's extension, so a name ending in .pdf
            // gets application/pdf.
            string contentType = MimeMapping.GetMimeMapping(emailAttachmentData.Name);
            message.Attachments.Add(new Attachment(emailAttachmentData.Attachment, emailAttachmentData.Name, contentType));
          }
        }

        // When no sender is configured, From is left unset and the SMTP client's own default
        // applies.
        if (!string.IsNullOrEmpty(_emailSettings.SmtpSettings.SentFrom))
          message.From = new MailAddress(_emailSettings.SmtpSettings.SentFrom);

        // Without a configured port the host-only constructor is used, which leaves the port at
        // the client's default.
        var smtpClient = !_emailSettings.SmtpSettings.Port.HasValue 
            ? new SmtpClient(_emailSettings.SmtpSettings.OutgoingServerName) 
            : new SmtpClient(// SMTP Server configuration
                _emailSettings.SmtpSettings.OutgoingServerName, _emailSettings.SmtpSettings.Port.Value);

        smtpClient.Timeout = 30; //Specifies how long a synchronous Send call waits for the operation to complete before returning, in milliseconds

        // Credentials are set only when the settings require authentication; otherwise the
        // client's credential settings are left as constructed.
        if (_emailSettings.SmtpSettings.IsAuthenticationRequired)
        {
          var credential = new System.Net.NetworkCredential(_emailSettings.SmtpSettings.Username, // Authenticate
                                                            _emailSettings.SmtpSettings.Password);

          smtpClient.UseDefaultCredentials = false;
          smtpClient.Credentials = credential;
        }

        // The encrypted connection is used whenever it is set, with or without authentication.
        if(_emailSettings.SmtpSettings.UseEncryptedConnection)
        {
          smtpClient.EnableSsl = true;
        }

                await smtpClient.SendMailAsync(message);
      }
    }
  }
}
