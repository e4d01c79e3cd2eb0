/*
 * Builds an HTML Microsoft Graph message from a MessageDataDTO and sends it through a Graph email
 * loader, using an app-only context for the tenant GUID given at construction. Recipients come
 * from the semicolon-separated SendTo string, and the body is rendered by the message's own
 * template with the provider inherited from the base sender. Attachments are gathered in two
 * passes: first stored export files looked up by report key, then in-memory streams supplied by
 * the caller. Both kinds become byte-array file attachments. The sending mailbox and the
 * save-to-sent-items flag come from the Exchange part of the email settings.
 */
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Graph;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Business.Email
{
  public class ExchangeEmailSender : BaseConcreteEmailSender
  {
    private readonly System.Guid _tenantGuid;

    private readonly IFileStorageRepository _fileStorageRepository;

    public ExchangeEmailSender(System.Guid tenantGuid, EmailSettingsDto emailSettings, IFileStorageRepository fileStorageRepository, IEmailTemplateProvider emailTemplateProvider)
            : base(emailSettings, emailTemplateProvider)
    {
      _tenantGuid = tenantGuid;
      _fileStorageRepository = fileStorageRepository;
    }

    public override async Task SendEmailAsync(MessageDataDTO messageData, EmailPriorityEnum priority = EmailPriorityEnum.Normal)
          {
              // Splits on semicolons, drops empty or whitespace-only entries and trims the rest,
              // so a list with a trailing semicolon or a blank entry between two addresses yields
              // just the two recipients.
              var toEmails = messageData.SendTo.Split(';').Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => new Microsoft.Graph.Recipient()
              {
                  EmailAddress = new EmailAddress()
                  {
                      Address = x.Trim()
                  }
              }).ToList();
              var message = new Message
              {
                  Subject = messageData.Subject,
                  ToRecipients = toEmails,
                  Body = new ItemBody()
                  {
                      ContentType = BodyType.Html,
                        Content = messageData.EmailTemplate.GenerateEmailContent(_emailTemplateProvider)
                  }
              };

              if (messageData.AttachmentData != null)
              {
                  // The attachment page is created on first need in each pass, so when neither
                  // attachment list is present Attachments stays null.
                  if (message.Attachments == null)
                  {
                      message.Attachments = new MessageAttachmentsCollectionPage();
                  }

                  foreach (var attachmentData in messageData.AttachmentData)
                  {
                      var fileKey = attachmentData.ReportKey;

                      // A report key whose file is not in the export folder is skipped without
                      // error, and the mail is still sent with whatever else was attached.
                      bool fileExists = await _fileStorageRepository.FileExists(fileKey, AppConstants.ExportFolderName);

                      if (fileExists)
                      {
                          using (Stream fileStream = await _fileStorageRepository.DownloadFile(fileKey, AppConstants.ExportFolderName))
                          {
                              using (MemoryStream attachmentStream = new MemoryStream())
                              {
                                  // The download is copied into memory because a Graph file
                                  // attachment carries its content as a byte array; both streams
                                  // are disposed once the bytes are taken.
                                  await fileStream.CopyToAsync(attachmentStream);

                                  message.Attachments.Add(new FileAttachment
                                  {
                                      Name = attachmentData.ReportName,
                                      ContentBytes = attachmentStream.ToArray()
                                  });
                              }
                          }
                      }
                  }
              }

              if (messageData.EmailAttachments != null)
              {
                  var attachments = messageData.EmailAttachments.ToList();

                  if (attachments.Any())
                  {
                      // ToList forces the lazy projection here, so every caller stream is read
                      // before any attachment is added to the message.
                      var fileAttachments = attachments.Select(x =>
                                                                    {
                                                                          var fileAttachment = new FileAttachment
                                                                          {
                                                                                Name = x.Name
                                                                          };
                                                                          // Disposing the BinaryReader also closes the
                                                                          // caller's attachment stream; the read takes up to
                                                                          // Length bytes starting from the stream's current
                                                                          // position.
                                                                          using (var reader = new BinaryReader(x.Attachment))
                                                                          {
                                                                                fileAttachment.ContentBytes = reader.ReadBytes((int)x.Attachment.Length);
                                                                          }
                                                                          return fileAttachment;
                                                                     }).ToList();

                      if (message.Attachments == null)
                      {
                          message.Attachments = new MessageAttachmentsCollectionPage();
                      }
                      fileAttachments.ForEach(message.Attachments.Add);
                  }
              }

              // Send mail as the specified user
              var emailLoader = GraphLoaderFactory.GetGraphLoader<IEmailGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(_tenantGuid));
              // Both values are passed through unchanged to the loader's send call.
              var sendFromMailbox = _emailSettings.ExchangeSettings.SentFrom;
              var saveToSentItems = _emailSettings.ExchangeSettings.SaveToSentItems;

              await emailLoader.SendMailAsync(message, sendFromMailbox, saveToSentItems);
          }
  }
}
