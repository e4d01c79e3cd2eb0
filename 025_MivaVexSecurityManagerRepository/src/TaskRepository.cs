/*
 * Reads and writes governance tasks (permission reviews, inactive-content reviews, user tasks and
 * per-tenant task target options) in a SQL database. Every method opens and disposes its own data
 * access. Some use a new SSMEntities Entity Framework context. The rest take a connection from
 * SqlUtilities.PointSqlConnection, open it through OpenWithRetryAsync and call a stored procedure
 * in the pr, ic or dbo schema through Dapper. The only state shared between calls is the injected
 * AutoMapper instance, which projects queries and maps entities to DTOs. Id lists and other
 * collections are passed to procedures through CopyToTable, and no method relies on an earlier
 * call on the same instance.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Dapper;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Actions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Z.EntityFramework.Plus;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// Keeps no data between calls. Each method wraps its own context or connection in a using
    /// block, so nothing stays open after a call returns.
    /// </summary>
    public class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// Used in two ways: its ConfigurationProvider drives ProjectTo in GetAllUserTasks, and Map
        /// turns loaded entities into DTOs in the review and inactive-content getters.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// The mapper is stored as given with no null check, so a null mapper only fails when a
        /// method that maps or projects is called.
        /// </summary>
        public TaskRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Filters PointTasks by both tenant and user, then projects each row to TaskEntry through
        /// the mapper configuration. The projection becomes part of the SQL query, so full entities
        /// are not loaded first.
        /// </summary>
        public async Task<IEnumerable<TaskEntry>> GetAllUserTasks(int tenantId, int userId)
        {
            using (var context = new SSMEntities())
            {
                var tasks = context.PointTasks
                                   .Where(t => t.TenantId == tenantId && t.UserId == userId)
                                   .ProjectTo<TaskEntry>(_mapper.ConfigurationProvider);

                // The query is materialized with ToListAsync while the context is still alive.
                // Returning the unexecuted query instead would run it later against a disposed
                // context.
                return await tasks.ToListAsync();
            }
        }

        /// <summary>
        /// Counts only tasks whose Status equals Pending; the enum is cast to int because the
        /// column is compared as an integer. A user with no such tasks in that tenant gets 0.
        /// </summary>
        public async Task<int> GetPendingTaskCountForUser(int tenantId, int userId)
        {
            using (var context = new SSMEntities())
            {
                var tasks = context.PointTasks
                                   .CountAsync(x => x.TenantId == tenantId && x.UserId == userId && x.Status == (int)TaskStatusEnum.Pending);

                // The count is awaited inside the using block, so the context is not disposed
                // until the query has finished.
                return await tasks;
            }
        }

        /// <summary>
        /// Calls the parameterless dbo procedure and returns nothing; any rows or affected counts
        /// are discarded.
        /// </summary>
        public async Task CleanAllGovernanceData()
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                // This overload only opens the connection, and the command is issued afterwards.
                // The other methods instead pass the query as a delegate to OpenWithRetryAsync.
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[dbo].[CleanAllGovernanceData]", commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Fetches extra data for a batch of tasks in one call. The ids are converted by
        /// CopyToTable and sent as the Tasks parameter.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewTaskDbReturn>> GetAdditionalPermissionsReviewTaskData(IEnumerable<int> taskIds)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                // The delegate form of OpenWithRetryAsync receives the opened connection and
                // returns the query's result, which this method hands back unchanged.
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PermissionsReviewTaskDbReturn>(
                    "[pr].[GetFullTaskInformation]",
                    new
                    {
                        Tasks = taskIds.CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        /// <summary>
        /// Sends only the review id, so the rows describe the whole review rather than one task;
        /// compare GetPermissionsReviewTaskDetails.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewDetails(int permissionsReviewId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PermissionsReviewDetailsEntry>(
                    "[pr].[GetPermissionsReviewDetails]",
                    new
                    {
                        PermissionReviewId = permissionsReviewId
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        /// <summary>
        /// Passes the task id together with the user id and returns the same row type as
        /// GetPermissionsReviewDetails.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewTaskDetails(int taskId, int userId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PermissionsReviewDetailsEntry>(
                    "[pr].[GetPermissionsReviewTaskDetails]",
                    new
                    {
                        TaskId = taskId,
                        UserId = userId
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        /// <summary>
        /// Uses QuerySingleAsync, so Dapper throws when the procedure returns zero rows or more
        /// than one. Callers get an exception rather than null, unlike
        /// GetLatestScheduledPermissionReview.
        /// </summary>
        public async Task<LastPermissionReviewForSite> GetLastPermissionsReviewForSite(int siteId, int permissionsReviewId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QuerySingleAsync<LastPermissionReviewForSite>(
                    "[pr].[GetLastPermissionsReviewForSite]",
                    new
                    {
                        SiteId = siteId,
                        PermissionsReviewId = permissionsReviewId
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        /// <summary>
        /// Only the tenant id is sent; which reviews are left out is decided inside the procedure,
        /// not here.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewEntry>> GetAllPermissionsReviewsExceptFuture(
            int tenantId)
        {
                    using (var sqlConnection = SqlUtilities.PointSqlConnection())
                    {
                        return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PermissionsReviewEntry>(
                            "[pr].[GetAllPermissionsReviewsExceptFuture]",
                            new
                            {
                                TenantId = tenantId,
                            },
                            commandType: CommandType.StoredProcedure
                        ));
                    }
        }

        public async Task<ExtendedPermissionsReviewEntry> GetLatestScheduledPermissionReview(int tenantId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                var data = await SqlUtilities.OpenWithRetryAsync(
                    sqlConnection,
                    c => c.QueryAsync<ExtendedPermissionsReviewEntry>(
                        "[pr].[GetLatestScheduledPermissionReview]",
                        new
                        {
                            TenantId = tenantId,
                        },
                        commandType: CommandType.StoredProcedure
                    )
                );
                // FirstOrDefault returns null when no row comes back and keeps only the first row
                // when several do, so the procedure's row order decides which review is returned.
                return data.FirstOrDefault();
            }
        }

        /// <summary>
        /// Inserts one review through EF and returns its new id. With the defaults it creates an
        /// automatic review (isManual false) in Future status with email step NotSet.
        /// </summary>
        public async Task<int> CreatePermissionReview(int tenantId, DateTime requestDateTime, DateTime dueDateTime,
            bool isManual = false, TaskStatusEnum initialStatus = TaskStatusEnum.Future,
            EmailStepEnum initialEmailStep = EmailStepEnum.NotSet)
        {
            using (var context = new SSMEntities())
            {
                // Both dates go through ToUniversalTime, which keeps a Utc value unchanged and
                // converts Local or Unspecified values from the server's zone. For example, 10:00
                // Unspecified on a UTC+2 server is stored as 08:00. Enum values are stored as
                // their ints.
                var permissionReview = new PermissionReview
                {
                    TenantId = tenantId,
                    DueDate = dueDateTime.ToUniversalTime(),
                    RequestDate = requestDateTime.ToUniversalTime(),
                    Status = (int)initialStatus,
                    EmailStep = (int)initialEmailStep,
                    IsManual = isManual
                };
                var createdPermissionReview = context.PermissionReviews.Add(permissionReview);
                await context.SaveChangesAsync();
                // Id is read only after SaveChangesAsync, because the save fills in the key;
                // before that the entity's Id still holds its unset value.
                return createdPermissionReview.Id;
            }
        }

        /// <summary>
        /// Creates the tasks for a review in one procedure call and returns the created task rows.
        /// Site ids and role types each go through CopyToTable, with the role types cast to int
        /// first.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewTaskEntry>> CreatePermissionReviewTasks(
            CreatePermissionReviewEntry taskOptions)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                return await
                    sqlConnection.QueryAsync<PermissionsReviewTaskEntry>("[pr].[CreatePermissionsReviewTasks]",
                        new
                        {
                            TenantId = taskOptions.TenantId,
                            PermissionsReviewId = taskOptions.PermissionReviewId,
                            Sites = taskOptions.SiteIds.CopyToTable(),
                            RoleTypes = taskOptions.RoleTypes.Cast<int>().CopyToTable()
                        }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Records completion of one site's review. The user id is read from the DTO's User after
        /// the connection is opened, so a null User throws NullReferenceException before the
        /// procedure is called.
        /// </summary>
        public async Task<CompletedSitePermissionsReviewInfo> CompleteSitePermissionsReview(ExtendedSitePermissionsReviewCompleteDTO completeSitePermissionsReviewData)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);

                // QuerySingleAsync throws unless the procedure returns exactly one row, which is
                // mapped to CompletedSitePermissionsReviewInfo.
                return await sqlConnection.QuerySingleAsync<CompletedSitePermissionsReviewInfo>(
                    "[pr].[CompleteSitePermissionsReview]",
                    new
                    {
                        PermissionsReviewId = completeSitePermissionsReviewData.PermissionsReviewId,
                        SiteId = completeSitePermissionsReviewData.SiteId,
                        UserId = completeSitePermissionsReviewData.User.Id,
                        Comment = completeSitePermissionsReviewData.Comment,
                        CompletedTime = completeSitePermissionsReviewData.CompletedTime
                    }, commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Returns the principals with their role type for one review and site pair; both ids are
        /// sent as given.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfoWithRoleType>> GetCollaboratorsOnSitePermissionsReview(
            int permissionsReviewId, int siteId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PrincipalInfoWithRoleType>(
                    "[pr].[GetCollaboratorsOnSitePermissionsReview]",
                    new
                    {
                        PermissionsReviewId = permissionsReviewId,
                        SiteId = siteId
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        /// <summary>
        /// Finds the site review whose parent review owns the given task. FirstAsync throws
        /// InvalidOperationException when nothing matches and takes the first row when several do.
        /// </summary>
        public async Task<CompletedActionDTO> GetPermissionReviewCompletedSiteDetails(int taskId, int siteId)
        {
            using (var context = new SSMEntities())
            {
                var sitePermissionReview = await context.SitePermissionReviews
                                                        .FirstAsync(s => s.SiteId == siteId && s.PermissionReview.Tasks.Any(t => t.Id == taskId));

                // IsCompleted is true only when the stored status equals Completed.
                // CompletedByName is null when the row has no Principal, and CompletedByUserId is
                // copied as stored.
                return new CompletedActionDTO
                {
                    PermissionsReviewId = sitePermissionReview.PermissionReviewId,
                    Status = (TaskStatusEnum)sitePermissionReview.Status,
                    IsCompleted = sitePermissionReview.Status == (int)TaskStatusEnum.Completed,
                    CompletedByUserId = sitePermissionReview.CompletedByUserId,
                    CompletedByName = sitePermissionReview.Principal?.DisplayName,
                    CompletedOn = sitePermissionReview.CompletedDate
                };
            }
        }

        /// <summary>
        /// Builds the same DTO as GetPermissionReviewCompletedSiteDetails, but finds the row
        /// directly by review id and site id instead of through a task; it also throws when no row
        /// matches.
        /// </summary>
        public async Task<CompletedActionDTO> GetPermissionReviewCompletedSiteDetailsByPermissionsReviewId(int permissionsReviewId, int siteId)
        {
            using (var context = new SSMEntities())
            {
                var sitePermissionReview = await context.SitePermissionReviews
                    .FirstAsync(s => s.SiteId == siteId && s.PermissionReviewId == permissionsReviewId);

                return new CompletedActionDTO
                {
                    PermissionsReviewId = sitePermissionReview.PermissionReviewId,
                    Status = (TaskStatusEnum)sitePermissionReview.Status,
                    IsCompleted = sitePermissionReview.Status == (int)TaskStatusEnum.Completed,
                    CompletedByUserId = sitePermissionReview.CompletedByUserId,
                    CompletedByName = sitePermissionReview.Principal?.DisplayName,
                    CompletedOn = sitePermissionReview.CompletedDate
                };
            }
        }

        /// <summary>
        /// No tenant or other parameter is sent, so any scoping of the returned reviews is left to
        /// the procedure.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewActiveAndPendingDto>>
            GetAllPendingOrFuturePermissionReviews()
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection,
                    c => c.QueryAsync<PermissionsReviewActiveAndPendingDto>(
                        "[pr].[GetPendingOrNextPermissionReviews]",
                        commandType: CommandType.StoredProcedure
                    ));
            }
        }

        /// <summary>
        /// Also parameterless; it returns whatever reviews the procedure yields as
        /// PermissionsReviewDto rows.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewDto>> GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail()
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection,
                    c => c.QueryAsync<PermissionsReviewDto>(
                        "[pr].[GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail]",
                        commandType: CommandType.StoredProcedure
                    ));
            }
        }

        /// <summary>
        /// Returns the first Pending review of the tenant with IsManual false, so Pending manual
        /// reviews are skipped. When none matches, data is null and is passed to the mapper as is.
        /// </summary>
        public async Task<PermissionsReviewDto> GetPendingScheduledPermissionReview(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                var data = await context.PermissionReviews.FirstOrDefaultAsync(x => x.TenantId == tenantId && x.Status == (int)TaskStatusEnum.Pending && x.IsManual == false);
                // Task.FromResult wraps the value that was already mapped, so this await finishes
                // at once and does no more database work.
                return await Task.FromResult(_mapper.Map<PermissionsReviewDto>(data));
            }
        }

        /// <summary>
        /// Unlike GetPendingScheduledPermissionReview, manual reviews are not excluded: any Future
        /// review of the tenant can be returned, and the first match wins.
        /// </summary>
        public async Task<PermissionsReviewDto> GetFuturePermissionReview(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                var data = await context.PermissionReviews.FirstOrDefaultAsync(x => x.TenantId == tenantId && x.Status == (int)TaskStatusEnum.Future);
                return await Task.FromResult(_mapper.Map<PermissionsReviewDto>(data));
            }
        }

        /// <summary>
        /// Loads the Tenant with Include so the mapper can read it from the same query. FirstAsync
        /// throws when the id does not exist or belongs to another tenant, so a wrong tenant id
        /// counts as not found.
        /// </summary>
        public async Task<PermissionsReviewDto> GetPermissionsReviewDetailsById(int tenantId, int permissionsReviewId)
        {
            using (var context = new SSMEntities())
            {
                var data = await context.PermissionReviews
                    .Include(x => x.Tenant)
                    .FirstAsync(x => x.Id == permissionsReviewId && x.TenantId == tenantId);
                return await Task.FromResult(_mapper.Map<PermissionsReviewDto>(data));
            }
        }

        /// <summary>
        /// The reminder time is passed without conversion, so the caller must supply the UTC value
        /// that the parameter name refers to.
        /// </summary>
        public async Task SetSiteOwnersPermissionReviewManualReminderSentFlag(int tenantId,
            int permissionsReviewId, int manualReminderSentByPrincipalId, DateTime manualReminderSentDateTimeUtc)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[SetPermissionsReviewManualReminderFlag]",
                    new
                    {
                        TenantId = tenantId,
                        PermissionsReviewId = permissionsReviewId,
                        ManualReminderSentByPrincipalId = manualReminderSentByPrincipalId,
                        ManualReminderSentDateTimeUtc = manualReminderSentDateTimeUtc
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// The timestamp sent is DateTime.UtcNow, taken on the application server when this method
        /// runs, and the email step is sent as its int value.
        /// </summary>
        public async Task SetPermissionReviewEmailStep(int permissionReviewId, EmailStepEnum reviewStartEmail)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[SetPermissionReviewEmailStep]",
                    new
                    {
                        PermissionReviewId = permissionReviewId,
                        EmailStepValue = (int)reviewStartEmail,
                        DateTimeUtcNow = DateTime.UtcNow
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// dateCompleted is sent unchanged as ReviewCompletedDateUtc; unlike
        /// CreatePermissionReview, no ToUniversalTime conversion is applied here.
        /// </summary>
        public async Task CompletePermissionReview(int permissionReviewId, DateTime dateCompleted)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[SetPermissionReviewCompleted]",
                    new
                    {
                        PermissionReviewId = permissionReviewId,
                        ReviewCompletedDateUtc = dateCompleted
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Sends the status as its int value, the same encoding CreatePermissionReview uses for the
        /// Status column.
        /// </summary>
        public async Task SetPermissionReviewStatus(int permissionReviewId, TaskStatusEnum status)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[SetPermissionReviewStatus]",
                    new
                    {
                        PermissionReviewId = permissionReviewId,
                        Status = (int)status
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Loads the review by id and overwrites both dates, converted with ToUniversalTime as in
        /// CreatePermissionReview. An unknown id returns without error and saves nothing.
        /// </summary>
        public async Task UpdatePermissionReviewDates(int permissionReviewId, DateTime requestDate, DateTime dueDate)
        {
            using (var context = new SSMEntities())
            {
                var permissionReview = await context.PermissionReviews.FirstOrDefaultAsync(x => x.Id == permissionReviewId);
                if (permissionReview == null)
                {
                    return;
                }

                permissionReview.DueDate = dueDate.ToUniversalTime();
                permissionReview.RequestDate = requestDate.ToUniversalTime();
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// FindAsync looks up by primary key. Because the context is new, nothing is tracked yet,
        /// so it always queries the database.
        /// </summary>
        public async Task DeletePermissionReview(int permissionReviewId)
        {
            using (var context = new SSMEntities())
            {
                var permissionReview = await context.PermissionReviews.FindAsync(permissionReviewId);
                if (permissionReview == null)
                {
                    // A missing review is ignored, so deleting the same id twice does not throw.
                    return;
                }

                context.PermissionReviews.Remove(permissionReview);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Keyed by tenant rather than by review id; startTime is sent unchanged, with no UTC
        /// conversion.
        /// </summary>
        public async Task SetPermissionReviewStartDate(int tenantId, DateTime startTime)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[SetPermissionReviewStartDate]",
                    new
                    {
                        TenantId = tenantId,
                        StartDateTime = startTime
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// QueryFirstOrDefaultAsync returns null when the tenant has no settings row and the first
        /// row when there are several.
        /// </summary>
        public async Task<PermissionsReviewEmailSettingsType> GetPermissionsReviewEmailSettings(int tenantId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryFirstOrDefaultAsync<PermissionsReviewEmailSettingsType>(
                    "[pr].[GetEmailSettings]",
                    new
                    {
                        TenantId = tenantId
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        public async Task SetPermissionsReviewEmailSettings(int tenantId,
            PermissionsReviewEmailSettingsType emailSettings)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                // The single settings object is wrapped in a one-element array so that the
                // CopyToTable conversion used for collections can build the EmailSettings
                // parameter.
                await sqlConnection.ExecuteAsync(
                    "[pr].[UpdateEmailSettings]",
                    new
                    {
                        TenantId = tenantId,
                        EmailSettings = new[] { emailSettings }.CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Unlike AddSiteOwnersToInactiveContentReview, there is no early return for an empty
        /// principal list, so the procedure is called in every case. Role types are cast to int
        /// before CopyToTable.
        /// </summary>
        public async Task AddSiteOwnersToActivePermissionsReview(int tenantId, int siteId,
            IEnumerable<int> principalIds, CollaboratorTypeEnum[] roleTypes)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[AddSiteOwnersToActivePermissionsReview]",
                    new
                    {
                        TenantId = tenantId,
                        SiteId = siteId,
                        PrincipalIds = principalIds.CopyToTable(),
                        RoleTypes = roleTypes.Cast<int>().CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// The removal time is passed together with the removed owners and sent unchanged; there is
        /// no empty-list check here either.
        /// </summary>
        public async Task RemoveSiteOwnersFromActivePermissionsReview(int tenantId, int siteId,
            IEnumerable<int> principalIds, DateTime completedDateTime)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                await sqlConnection.ExecuteAsync(
                    "[pr].[RemoveSiteOwnersFromActivePermissionsReview]",
                    new
                    {
                        TenantId = tenantId,
                        SiteId = siteId,
                        PrincipalIds = principalIds.CopyToTable(),
                        CompletedDateTime = completedDateTime
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        public async Task<LatestCompletedPermissionsReviewDetailsDTO> GetLatestCompletedPermissionsReviewForSite(int siteId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                var data = await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<LatestCompletedPermissionsReviewDetailsDTO>(
                    "[pr].[GetLatestCompletedPermissionsReviewForSite]",
                    new
                    {
                        SiteId = siteId
                    },
                    commandType: CommandType.StoredProcedure
                ));
                // Returns null when no row comes back and the first row otherwise.
                return data.FirstOrDefault();
            }
        }

        /// <summary>
        /// isGlobalAdmin is passed to the procedure along with the user and site; this method
        /// treats admins and other users the same.
        /// </summary>
        public async Task<LastSitePermissionsReviewTask> GetLatestUncompletedPermissionsReviewForSite(int userId,
            int siteId, bool isGlobalAdmin)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                var data = await SqlUtilities.OpenWithRetryAsync(
                    sqlConnection,
                    c => c.QueryAsync<LastSitePermissionsReviewTask>(
                        "[pr].[GetLatestUncompletedPermissionsReviewForSite]",
                        new
                        {
                            UserId = userId,
                            SiteId = siteId,
                            IsGlobalAdmin = isGlobalAdmin
                        },
                        commandType: CommandType.StoredProcedure
                    )
                );
                // Returns null when the procedure finds no uncompleted review, and the first row
                // when it returns several.
                return data.FirstOrDefault();
            }
        }

        /// <summary>
        /// Links an action to a review and a site through EF. Nothing is returned, and a failed
        /// insert surfaces as the exception thrown by SaveChangesAsync.
        /// </summary>
        public async Task CreatePermissionsReviewAction(int actionId, int permissionsReviewId, int siteId)
        {
            using (var context = new SSMEntities())
            {
                context.PermissionsReviewActions.Add(new PermissionsReviewAction
                {
                    ActionId = actionId,
                    PermissionsReviewId = permissionsReviewId,
                    SiteId = siteId
                });
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// ExecuteScalarAsync&lt;int?&gt; reads the first column of the first row. The result is
        /// null when the procedure returns no row or a NULL value.
        /// </summary>
        public async Task<int?> GetPermissionsReviewIdForTask(int tenantId, int taskId)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c =>
                    c.ExecuteScalarAsync<int?>("[pr].[GetPermissionsReviewIdForTask]",
                        new
                        {
                            TenantId = tenantId,
                            TaskId = taskId
                        },
                        commandType: CommandType.StoredProcedure
                    ));
            }
        }

        /// <summary>
        /// Each site id is wrapped in a FilterIDsType before CopyToTable, where other methods pass
        /// raw ints. A null list throws ArgumentNullException from Select.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewUserActionLogDto>>
            GetActionsForPermissionsReviewAndSites(int tenantId, int permissionReviewId, List<int> siteIds)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection,
                    c => c.QueryAsync<PermissionsReviewUserActionLogDto>(
                        "[pr].[GetActionsForPermissionsReviewAndSites]",
                        new
                        {
                            TenantId = tenantId,
                            PermissionReviewId = permissionReviewId,
                            SiteIds = siteIds.Select(x => new FilterIDsType(x)).CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// The action ids are converted by CopyToTable and sent together with the tenant id in one
        /// call.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewActionSiteInfo>> GetSiteInfosForCompletedPermissionsReviewActions(
            int tenantId,
            IEnumerable<int> actionIds)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection,
                    c => c.QueryAsync<PermissionsReviewActionSiteInfo>(
                        "[pr].[GetSiteInfosForCompletedPermissionsReviewActions]",
                        new
                        {
                            TenantId = tenantId,
                            ActionIds = actionIds.CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// RequestDate is sent unchanged, and role types are cast to int before CopyToTable, as in
        /// CreatePermissionReviewTasks.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewSitesAndReviewersEntry>> GetPermissionsReviewSitesAndReviewers(
            int tenantId, DateTime requestDate, CollaboratorTypeEnum[] roleTypes)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<PermissionsReviewSitesAndReviewersEntry>(
                    "[pr].[GetPermissionsReviewSitesAndReviewers]",
                    new
                    {
                        TenantId = tenantId,
                        RequestDate = requestDate,
                        RoleTypes = roleTypes.Cast<int>().CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Creates inactive-content tasks for the given sites in one call and returns the created
        /// rows. The request and due dates are sent as given, without the UTC conversion used by
        /// CreatePermissionReview.
        /// </summary>
        public async Task<IEnumerable<ExtendedInactiveContentTaskEntry>> CreateInactiveContentTasks(
            CreateInactiveContentEntry taskOptions)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(sqlConnection);
                return await sqlConnection.QueryAsync<ExtendedInactiveContentTaskEntry>(
                    "[ic].[CreateInactiveContentTasks]",
                    new
                    {
                        TenantId = taskOptions.TenantId,
                        RequestDate = taskOptions.RequestDate,
                        DueDate = taskOptions.DueDate,
                        Sites = taskOptions.SiteIds.CopyToTable()
                    }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The inactive-content counterpart of GetAdditionalPermissionsReviewTaskData: same Tasks
        /// parameter, but the procedure is in the ic schema.
        /// </summary>
        public async Task<IEnumerable<ExtendedInactiveContentTaskEntry>> GetAdditionalInactiveContentTaskData(
            IEnumerable<int> taskIds)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<ExtendedInactiveContentTaskEntry>(
                    "[ic].[GetFullTaskInformation]",
                    new
                    {
                        Tasks = taskIds.CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure
                ));
            }
        }

        public async Task<InactiveContentOptionsEntry> GetInactiveContentAutomationOptions(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // FindAsync takes tenantId as the key value, so there is one options row per
                // tenant. A missing row gives null, which is passed to the mapper.
                var settings = await context.InactiveContentOptions.FindAsync(tenantId);
                return _mapper.Map<InactiveContentOptions, InactiveContentOptionsEntry>(settings);
            }
        }

        public async Task SaveInactiveContentAutomationOptions(InactiveContentOptionsEntry options)
        {
            using (var context = new SSMEntities())
            {
                // EF's AddOrUpdate checks the entity key and then inserts or updates. Every listed
                // property is copied from options, so a null custom subject in options replaces a
                // stored one instead of keeping it.
                context.InactiveContentOptions.AddOrUpdate(new InactiveContentOptions
                {
                    TenantId = options.TenantId,
                    IsEnabled = options.IsEnabled,
                    SupportedActions = options.SupportedActions,
                    ShouldSendReminderBeforeDueDate = options.ShouldSendReminderBeforeDueDate,
                    AutoSelectNewResources = options.AutoSelectNewResources,
                    EmailCustomSubject = options.EmailCustomSubject,
                    EmailCustomMessage = options.EmailCustomMessage
                });
                await context.SaveChangesAsync();
            }
        }

        public async Task<IEnumerable<InactiveContentTaskEntry>> DelegateToAdminAndGetPendingInactiveContentTasks(int tenantId)
        {
            // The using declaration disposes the connection when the method returns, after the
            // awaited query has completed.
            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);
            // Delegation and the read happen in one procedure call, and the pending tasks come
            // back as the rows it returns.
            return await sqlConnection.QueryAsync<InactiveContentTaskEntry>(
                "[ic].[DelegateToAdminAndGetPendingInactiveContentTasks]",
                new
                {
                    TenantId = tenantId
                }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Acts on a single site review id and returns nothing; the procedure receives only that
        /// id.
        /// </summary>
        public async Task DelegateIcSiteTaskToAdminAndSetOverdue(int inactiveContentSiteReviewId)
        {
            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);
            await sqlConnection.ExecuteAsync(
                "[ic].[DelegateIcReviewAndSetOverdueTasks]",
                new
                {
                    InactiveContentSiteReviewId = inactiveContentSiteReviewId
                }, commandType: CommandType.StoredProcedure);
        }

        public async Task CompleteInactiveContentTasks(IEnumerable<int> siteIds, int completedBy, DateTime completedOn,
            InactiveContentActionsEnum completedAction, string comment = null)
        {
            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);
            // completedAction is sent as an enum, which Dapper passes as its underlying numeric
            // value. The optional comment defaults to null, which is sent as a database NULL.
            await sqlConnection.ExecuteAsync(
                "[ic].[CompleteInactiveContentTasks]",
                new
                {
                    Sites = siteIds.CopyToTable(),
                    CompletedBy = completedBy,
                    CompletedOn = completedOn,
                    CompletedAction = completedAction,
                    Comment = comment
                }, commandType: CommandType.StoredProcedure);
        }
        
        /// <summary>
        /// Both request-date bounds are optional and default to null, which is sent as NULL; what a
        /// missing bound means is decided by the procedure.
        /// </summary>
        public async Task<IEnumerable<InactiveSiteContentGovernanceInfo>> GetInactiveContentGovernanceInfos(int tenantId, DateTime? requestDateFrom = default, DateTime? requestDateTo = default)
        {
            using (var sqlConnection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c => c.QueryAsync<InactiveSiteContentGovernanceInfo>(
                    new CommandDefinition(
                        "[ic].[GetInactiveContentGovernanceInfos]",
                        new
                        {
                            TenantId = tenantId,
                            RequestDateFrom = requestDateFrom,
                            RequestDateTo = requestDateTo,
                        },
                        commandType: CommandType.StoredProcedure)
                ));
            }
        }

        public async Task<TaskTargetOptionsDTO> GetTaskTargetOptions(int tenantId, TaskCategoryEnum taskCategory)
        {
            using var context = new SSMEntities();
            // Matches on tenant and category; the category enum is cast to int to compare with
            // CategoryId.
            var taskTargetOptions = await context.TaskTargetOptions.FirstOrDefaultAsync(t => t.TenantId == tenantId && t.CategoryId == (int)taskCategory);

            if (taskTargetOptions == null)
            {
                // A tenant with no options for the category gets null rather than a default DTO.
                return null;
            }

            // The stored TargetType number is cast back to TaskTargetTypeEnum with no range check,
            // so an unknown number gives an undefined enum value rather than an error.
            return new TaskTargetOptionsDTO
            {
                TaskCategory = taskCategory,
                TargetType = (TaskTargetTypeEnum) taskTargetOptions.TargetType,
                TargetParameters = taskTargetOptions.TargetParameters
            };
        }

        public async Task SaveTaskTargetOptions(int tenantId, TaskTargetOptionsDTO options)
        {
            using var context = new SSMEntities();

            // Inserts or updates by entity key. TargetType is stored as a short, matching the cast
            // back on read in GetTaskTargetOptions.
            context.TaskTargetOptions.AddOrUpdate(new TaskTargetOptions 
            { 
                TenantId = tenantId, 
                CategoryId = (int)options.TaskCategory,
                TargetType = (short)options.TargetType,
                TargetParameters = options.TargetParameters 
            });

            await context.SaveChangesAsync();
        }

        public async Task SetIsAutomaticLifecycleRenewalEnabled(int tenantId, IEnumerable<int> connectedSiteIds)
        {
            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);

            // Sends the tenant and all connected site ids in one call; an empty list still calls
            // the procedure.
            await sqlConnection.ExecuteAsync(
                "[ic].[SetIsAutomaticLifecycleRenewalEnabled]", 
                new {
                    TenantId = tenantId,
                    Sites = connectedSiteIds.CopyToTable()
                },
                commandType: CommandType.StoredProcedure
            );
        }

        public async Task RemoveSiteOwnersFromInactiveContentReview(int tenantId, int siteId, IEnumerable<int> principalIds)
        {
            // An empty list returns before any connection is opened, and a null sequence throws
            // ArgumentNullException from Any. The sequence is enumerated here and again by
            // CopyToTable.
            if (!principalIds.Any())
            {
                return;
            }

            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);

            await sqlConnection.ExecuteAsync(
                "[ic].[RemoveSiteOwnersFromInactiveContentReview]", 
                new {
                    TenantId = tenantId,
                    SiteId = siteId,
                    PrincipalIds = principalIds.CopyToTable()
                },
                commandType: CommandType.StoredProcedure
            );
        }

        public async Task AddSiteOwnersToInactiveContentReview(int tenantId, int siteId, IEnumerable<int> principalIds)
        {
            // Same early return as RemoveSiteOwnersFromInactiveContentReview: an empty list makes
            // no database call at all.
            if (!principalIds.Any())
            {
                return;
            }

            using var sqlConnection = SqlUtilities.PointSqlConnection();
            await SqlUtilities.OpenWithRetryAsync(sqlConnection);

            await sqlConnection.ExecuteAsync(
                "[ic].[AddSiteOwnersToInactiveContentReview]", 
                new {
                    TenantId = tenantId,
                    SiteId = siteId,
                    PrincipalIds = principalIds.CopyToTable()
                },
                commandType: CommandType.StoredProcedure
            );
        }
    }
}
