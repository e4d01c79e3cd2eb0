/*
 * Runs SmtpEmailSender against a fake SMTP server on a loopback port, to show that encryption is
 * enforced even when no login is needed. The server task and the test share a ConcurrentQueue of
 * received command lines. After the send fails, the queue shows that STARTTLS was tried and that
 * DATA was never sent.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Email;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class SmtpEmailSenderTests
    {
        // A plain SMTP server for one session that cannot start TLS; it records each command line.
        private static async Task serve(TcpListener listener, ConcurrentQueue<string> commands)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                await writer.WriteLineAsync("220 ready");
                string line;
                // The loop ends when the client closes the connection, which makes ReadLineAsync
                // return null, or after QUIT.
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    commands.Enqueue(line);
                    // The 502 reply to STARTTLS is the refusal the client must not get past. Every
                    // other command except DATA and QUIT gets a plain 250, so the session can
                    // reach this point.
                    if (line == "STARTTLS") await writer.WriteLineAsync("502 not supported");
                    else if (line == "DATA")
                    {
                        await writer.WriteLineAsync("354 go on");
                        // After the 354 reply the message lines are read and discarded up to the
                        // lone "." that ends SMTP data.
                        while (await reader.ReadLineAsync() != ".") { }
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (line == "QUIT") { await writer.WriteLineAsync("221 bye"); break; }
                    else await writer.WriteLineAsync("250 ok");
                }
            }
        }

        // The encrypted connection is asked for without authentication too, so a
        // server that cannot start TLS is refused instead of getting the mail in plain text.
        [Fact]
        public async Task SendEmailAsync_RefusesAServerWithoutTlsWhenEncryptionIsSetWithoutAuthentication()
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint for the settings.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var commands = new ConcurrentQueue<string>();
                // The server task is started but not awaited, so it runs beside the send.
                _ = serve(listener, commands);
                var settings = new EmailSettingsDto
                {
                    SmtpSettings = new SmtpSettings
                    {
                        OutgoingServerName = IPAddress.Loopback.ToString(), Port = ((IPEndPoint)listener.LocalEndpoint).Port,
                        SentFrom = "alerts@contoso.com", UseEncryptedConnection = true, IsAuthenticationRequired = false
                    }
                };
                var template = Mock.Of<IEmailTemplate>(x => x.GenerateEmailContent(It.IsAny<IEmailTemplateProvider>()) == "<p>Report</p>");
                var sender = new SmtpEmailSender(settings, Mock.Of<IFileStorageRepository>(), Mock.Of<IEmailTemplateProvider>());

                // The send has to fail with SmtpException once STARTTLS is refused, rather than
                // carry on in plain text.
                await Assert.ThrowsAsync<SmtpException>(() => sender.SendEmailAsync(new MessageDataDTO("ann@contoso.com", "Report", template)));
                // Enumerating a ConcurrentQueue works on a snapshot, so reading it while the
                // server task may still be adding lines is allowed.
                Assert.Contains("STARTTLS", commands);
                Assert.DoesNotContain("DATA", commands);
            }
            finally
            {
                // Stopping in finally releases the port even when an assertion fails.
                listener.Stop();
            }
        }
    }
}
