namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;

    /// <summary>
    /// Email requests are queued per tenant and then read back in batches.
    /// </summary>
    public interface IEmailRepository
    {
        Task InsertEmailRequests(List<EmailRequestDTO> emailRequests);

        Task InsertEmailRequest(EmailRequestDTO emailRequest);

        /// <summary>
        /// batch sets how many requests to read; when ignoreEmailRequestsOlderThan is null, no age
        /// cut-off is applied.
        /// </summary>
        Task<IEnumerable<EmailRequestDTO>> GetBatchEmailRequestsByTenantId(int tenantId, int batch, DateTime? ignoreEmailRequestsOlderThan);

        /// <summary>
        /// Delete requests after sending them, or later batches will return them again.
        /// </summary>
        Task DeleteEmailRequests(IEnumerable<int> emailRequestIds);

        /// <summary>
        /// Gets the number of sent emails for the specified email mode.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="startTime">The start time. (UTC)</param>
        /// <param name="endTime">The end time. (UTC)</param>
        /// <param name="emailMode">The email mode.</param>
        /// <returns>The number of emails sent</returns>
        Task<int> GetNumberOfEmailsSent(int tenantId, DateTime startTime, DateTime endTime, EmailModeEnum emailMode);

        /// <summary>
        /// Logs the sent emails.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="timeSent">The time sent. (UTC)</param>
        /// <param name="numberOfSentEmails">Number of emails sent in this invocation.</param>
        /// <param name="emailMode">The email mode.</param>
        /// <returns>Nothing</returns>
        Task LogSentEmails(int tenantId, DateTime timeSent, int numberOfSentEmails, EmailModeEnum emailMode);
    }
}
