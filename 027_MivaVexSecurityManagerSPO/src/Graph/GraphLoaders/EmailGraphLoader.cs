/*
 * Sends mail through the Outlook REST v2.0 sendmail endpoint rather than the Graph SDK.
 * SendMailAsync copies recipients, subject, body and file attachments from a
 * Microsoft.Graph.Message into the Outlook request types. It then gets an Outlook access token
 * from the authentication context and posts the request through the HTTP client factory, wrapped
 * in the base class's executeRequestAsync.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Microsoft.Graph;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Graph.Outlook;
using MessageRequest = MivaVex.SecurityManager.SPO.Graph.Outlook.MessageRequest;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    internal class EmailGraphLoader : GraphLoaderBase, IEmailGraphLoader
    {
        public EmailGraphLoader(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, bool useBetaEndpoint) : base(pointAuthenticationContext, httpClientFactory, graphServiceClientFactory, useBetaEndpoint)
        {
        }

        public async Task SendMailAsync(Microsoft.Graph.Message message, string sendFromMail, bool saveToSentItemsFolder)
        {
            // Only each recipient's address is copied, not its display name. ToRecipients and Body
            // must be non-null, or the Select or the property access throws. The content type is
            // always sent as html, whatever the source body declares.
            var mailMessage = new Outlook.Message
            {
                ToRecipients = message.ToRecipients.Select(x => new ToRecipient()
                {
                    EmailAddress = new Outlook.EmailAddress()
                    {
                        Address = x.EmailAddress.Address
                    }
                }).ToList(),

                Subject = message.Subject,
                Body = new Outlook.Body
                {
                    Content = message.Body.Content,
                    ContentType = "html"
                }
            };

            // Attachments stay unset when the source has none. Each attachment is cast to
            // FileAttachment, so any other attachment kind throws InvalidCastException, and its
            // bytes are sent Base64-encoded.
            if (message.Attachments != null)
            {
                mailMessage.Attachments = message.Attachments?.Select(x => new Outlook.Attachment
                {
                    Name = x.Name,
                    ContentBytes = Convert.ToBase64String(((FileAttachment)x).ContentBytes)
                }).ToList();

            }

            var request = new MessageRequest
            {
                Message = mailMessage,
                SaveToSentItems = saveToSentItemsFolder
            };

            IPointAccessToken res = PointAuthenticationContext.GetOutlookApiAccessToken();

            using (var response = await executeRequestAsync(() =>
                _httpClientFactory.SendAsync(HttpMethod.Post, new Uri($"https://outlook.office.com/api/v2.0/users/{sendFromMail}/sendmail"), res.AccessToken, request, null, 5, default(System.Threading.CancellationToken)), 5))
            {

                // A failed status becomes a plain Exception whose message is the response body
                // text.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
