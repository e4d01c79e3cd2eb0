using System;
using System.Collections.Generic;
using System.Net.Mail;
using MivaVex.SPCommon;
using MivaVex.SPCommon.DataLayer;

namespace MivaVex.SPDocKit.Business.AppDomainWrappers
{
    /// <summary>
    /// Sends the enabled subscriptions ([dbo].[Subscriptions]) by e-mail, through the SMTP server of
    /// the program's configuration (system.net/mailSettings). Runs in its own app domain and is
    /// called through a proxy.
    /// </summary>
    public class SubscriptionSenderWrapper : MarshalByRefObject
    {
        private bool _immediatelyAfterSnapshot;

        /// <summary>
        /// Sends only the subscriptions set to go out as soon as a snapshot is complete.
        /// </summary>
        public void SetConfigurationForImmediatelyAfterSnapshotCompletion()
        {
            _immediatelyAfterSnapshot = true;
        }

        public void SendSubscriptions()
        {
            if (!ApplicationProperties.IsDbConfiguredAndAvailable())
            {
                return;
            }

            var subscriptions = new List<KeyValuePair<string, string>>();
            DatabaseManagerBase.ExecuteCommand(30,
                "SELECT [Name], [Recipients] FROM [dbo].[Subscriptions] WHERE [Enabled] = 1 AND [AfterSnapshot] = @AfterSnapshot",
                sqlManager =>
                {
                    var command = sqlManager.Create();
                    command.Parameters.AddWithValue("@AfterSnapshot", _immediatelyAfterSnapshot);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            subscriptions.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
                        }
                    }
                });

            using (var smtpClient = new SmtpClient())
            {
                foreach (var subscription in subscriptions)
                {
                    using (var message = new MailMessage())
                    {
                        message.To.Add(subscription.Value.Replace(';', ','));
                        message.Subject = string.Format("{0}: {1}", AppProperties.ApplicationName, subscription.Key);
                        message.Body = string.Format("Subscription \"{0}\" from {1}, sent {2}.", subscription.Key, Environment.MachineName, DateTime.Now);
                        smtpClient.Send(message);
                    }
                }
            }
        }
    }
}
