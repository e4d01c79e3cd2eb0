/*
 * Stores, reads, deletes and counts queued email requests and logs how many emails were sent,
 * using stored procedures through Dapper for bulk and query work and the SSMEntities context for
 * single inserts and the send log. Every method opens its own connection or context and disposes
 * it before returning, so no state is shared between calls except the injected mapper. The mapper
 * converts each EmailRequestDTO to an EmailRequestEntry before storage and converts rows back into
 * EmailRequestDTO on reads.
 */
using AutoMapper;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Data.Entity;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.DataLayer;

using EmailRequestEntry = MivaVex.SecurityManager.DataLayer.EmailRequestEntry;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Reflection;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Repository
{
    public class EmailRepository : IEmailRepository
    {
        /// <summary>
        /// Shared by the insert paths and the read path, so a mapping change affects stored rows
        /// and returned DTOs alike.
        /// </summary>
        private readonly IMapper _mapper;
        public EmailRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task InsertEmailRequests(List<EmailRequestDTO> emailRequests)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                // Batching sends the list in slices of at most 1000, so 2500 requests become three
                // procedure calls with 1000, 1000 and 500 rows. An empty list skips the loop but
                // still opens the connection.
                int startIndex = 0;
                int batchSize = 1000; // 1000 requests per one batch

                while (startIndex < emailRequests.Count())
                {
                   // Each slice is mapped just before its call. An exception from a later call
                   // stops the loop after earlier batches have already run, because nothing here
                   // groups them.
                   var stats = emailRequests.Skip(startIndex).Take(batchSize).Select(createEmailRequestEntry).ToList();
                   await connection.ExecuteAsync("[dbo].[InsertEmailRequests]", 
                        new
                        {
                            historyLogEntries = 
                                    stats.CopyToTable(new List<string> 
                                    { 
                                        nameof(EmailRequestEntry.TenantId), 
                                        nameof(EmailRequestEntry.MessageData), 
                                        nameof(EmailRequestEntry.DateRequested),
                                        nameof(EmailRequestEntry.Priority)
                                    })
                        }, commandType: CommandType.StoredProcedure);

                    startIndex += batchSize;
                }
            }    
        }

        /// <summary>
        /// Single-row counterpart of InsertEmailRequests. It goes through the entity context rather
        /// than the stored procedure, but uses the same mapping helper.
        /// </summary>
        public async Task InsertEmailRequest(EmailRequestDTO emailRequest)
        {
            using (var context = new SSMEntities())
            {
                var emailRequestEntry = createEmailRequestEntry(emailRequest);
                context.EmailRequests.Add(emailRequestEntry);
                await context.SaveChangesAsync();
            }       
        }

        private EmailRequestEntry createEmailRequestEntry(EmailRequestDTO emailRequest)
        {
            return _mapper.Map<EmailRequestEntry>(emailRequest);
        }

        public async Task<IEnumerable<EmailRequestDTO>> GetBatchEmailRequestsByTenantId(int tenantId, int batch, DateTime? ignoreEmailRequestsOlderThan)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The callback's query result is what OpenWithRetryAsync returns here, and it is
                // mapped before the using block disposes the connection.
                var result = await connection.OpenWithRetryAsync((c) =>
                {
                    return c.QueryAsync<EmailRequestEntry>("[dbo].[GetEmailRequests]",
                        new { tenantId = tenantId, batch = batch, forgetIfOlderThan = ignoreEmailRequestsOlderThan },
                            commandType: CommandType.StoredProcedure);
                });

                return _mapper.Map<IEnumerable<EmailRequestDTO>>(result);
            }
        }

        public async Task DeleteEmailRequests(IEnumerable<int> emailRequestIds)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                await connection.ExecuteAsync("[dbo].[DeleteEmailRequests]", 
                    new {tableIDs = emailRequestIds.CopyToTable()}, 
                    commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<int> GetNumberOfEmailsSent(int tenantId, DateTime startTime, DateTime endTime, EmailModeEnum emailMode)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync((c) =>
                {
                    // QuerySingleAsync throws unless the procedure yields exactly one row, so a
                    // missing count surfaces as an exception rather than zero.
                    return c.QuerySingleAsync<int>("[dbo].[GetNumberOfEmailsSent]",
                        new { tenantId = tenantId, startTime = startTime, endTime = endTime, emailMode = emailMode },
                        commandType: CommandType.StoredProcedure);
                });
            }
        }

        public async Task LogSentEmails(int tenantId, DateTime timeSent, int numberOfSentEmails, EmailModeEnum emailMode)
        {
            using (var context = new SSMEntities())
            {
                context.EmailSenderLogs.Add(new EmailSenderLog
                {
                    TenantId = tenantId, 
                    TimeSent = timeSent, 
                    EmailsSent = numberOfSentEmails,
                    EmailMode = (byte)emailMode
                });

                await context.SaveChangesAsync();
            }
        }
    }
}
