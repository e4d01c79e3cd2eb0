/*
 * Collects the latest sign-in and OneDrive sync time per principal from batches of audit log
 * entries, and writes them through the UpdateTenantPrincipalsAuditInfo stored procedure.
 * ProcessAzureActiveDirectory and ProcessSharePoint fill concurrent dictionaries that keep only
 * the newest event time per key. Both also record the tenant that the later saves use, so a
 * Process call must come before either save. UpdatePrincipalsAuditInfo sends directory sign-ins
 * and OneDrive syncs, and UpdateAdHocPrincipalsLastLoggedIn sends guest entries separately. Each
 * save clears the dictionaries it sent once the call returns.
 */
using Dapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    /// <summary>
    /// thread safe class to update user login info.
    /// </summary>
    class PrincipalUtil
    {
        /// <summary>
        /// Sign-in times keyed by directory object ID, filled when an actor ID parses as a GUID.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DateTime> _principalLastLogIn;
        /// <summary>
        /// Sign-in times keyed by user name, filled only when no actor of an entry has a GUID ID.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _principalLastLogInFallback;
        private readonly ConcurrentDictionary<string, DateTime> _principalOneDriveSync;
        /// <summary>
        /// Latest activity of guest principals whose SharePoint user ID starts with urn:spo:guest;
        /// only UpdateAdHocPrincipalsLastLoggedIn saves and clears it.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _specificPrincipalLastLogIn;

        /// <summary>
        /// Overwritten by each Process call; the save methods use the tenant from the most recent
        /// one.
        /// </summary>
        private TenantInfo _tenant;

        public PrincipalUtil()
        {
            _principalLastLogIn = new ConcurrentDictionary<Guid, DateTime>();
            _principalLastLogInFallback = new ConcurrentDictionary<string, DateTime>();
            _principalOneDriveSync = new ConcurrentDictionary<string, DateTime>();
            _specificPrincipalLastLogIn = new ConcurrentDictionary<string, DateTime>();
        }

        public void ProcessAzureActiveDirectory(TenantInfo tenant, List<CosmosAuditLogEntry> auditEntries)
        {
            _tenant = tenant;

            foreach (var entry in auditEntries)
            {
                if (entry.Operation.Equals("UserLoggedIn", StringComparison.InvariantCultureIgnoreCase))
                {
                    addOrUpdateLoginDate(entry);
                }
            }
        }

        private void addOrUpdateLoginDate(CosmosAuditLogEntry auditEntry)
        {
            // Entries with no actors or an unset creation time have nothing to record.
            if (auditEntry.Actor == null || auditEntry.CreationTime == DateTime.MinValue)
            {
                return;
            }

            var eventTime = auditEntry.CreationTime;

            foreach (var actor in auditEntry.Actor)
            {
                // Only the first actor whose ID parses as a GUID is recorded, and the name
                // fallback below is then skipped for the whole entry.
                if (Guid.TryParse(actor.Id, out Guid principalObjId))
                {
                    _principalLastLogIn.AddOrUpdate(principalObjId,
                        (key) =>
                        {
                            return eventTime;
                        },
                        (key, oldDate) =>
                        {
                            // Keeps the later of the two times, so entries may arrive in any
                            // order: a stored 10:00 stays when a 09:00 event follows.
                            return oldDate < eventTime ? eventTime : oldDate;
                        });

                    return;
                }
            }

            foreach (var actor in auditEntry.Actor)
            {
                var userName = actor.Id;

                if (!string.IsNullOrWhiteSpace(userName))
                {
                    var allowedDomain = _tenant.InitialDomain;
                    var alternateUserName = userName.Replace('@', '_') + "#EXT#@" + allowedDomain;

                    _principalLastLogInFallback.AddOrUpdate(userName,
                        (key) =>
                        {
                            return eventTime;
                        },
                        (key, oldDate) =>
                        {
                            return oldDate < eventTime ? eventTime : oldDate;
                        });

                    _principalLastLogInFallback.AddOrUpdate(alternateUserName,
                        (key) =>
                        {
                            return eventTime;
                        },
                        (key, oldDate) =>
                        {
                            return oldDate < eventTime ? eventTime : oldDate;
                        });
                }
            }
        }

        internal void UpdatePrincipalsAuditInfo()
        {
            // Guest entries are not checked here because this method neither sends nor clears
            // them.
            if (_principalLastLogIn.IsEmpty && _principalOneDriveSync.IsEmpty && _principalLastLogInFallback.IsEmpty)
            {
                return;
            }

            // Each row fills only the key it came from (Id or Name) and one of the two date
            // columns, leaving the others at their defaults.
            var principal365Ids = _principalLastLogIn.Select(obj => new SimplePrincipalTypeDTO
            {
                Id = obj.Key,
                LastLoggedIn = obj.Value
            });

            var principalNames = _principalLastLogInFallback.Select(obj => new SimplePrincipalTypeDTO
            {
                Name = obj.Key,
                LastLoggedIn = obj.Value,
            });

            var principalOneDriveSync = _principalOneDriveSync.Select(obj => new SimplePrincipalTypeDTO
            {
                Name = obj.Key,
                LastOneDriveSynced = obj.Value
            });

            using (var conn = SqlUtilities.PointSqlConnection())
            {
                SqlUtilities.OpenWithRetry(conn);

                // All three sets go in one table parameter, so a single call updates the
                // object-ID, name and OneDrive rows for the tenant.
                conn.Execute("[dbo].[UpdateTenantPrincipalsAuditInfo]", new
                {
                    TenantId = _tenant.DatabaseId,
                    PrincipalsAuditInfo = principal365Ids.Concat(principalNames).Concat(principalOneDriveSync).CopyToTable<SimplePrincipalTypeDTO>()
                }, commandType: CommandType.StoredProcedure);
            }

            // Reached only if the call above returned without throwing, so a failed save keeps the
            // collected times for the next attempt.
            _principalLastLogIn.Clear();
            _principalLastLogInFallback.Clear();
            _principalOneDriveSync.Clear();
        }

        public void ProcessSharePoint(TenantInfo tenant, List<CosmosAuditLogEntry> auditEntries)
        {
            _tenant = tenant;

            foreach (var entry in auditEntries)
            {
                addOrUpdateAdHocPrincipals(entry);

                // One entry can feed both guest tracking and OneDrive sync tracking.
                if (ManagementConfigurationSettings.OperationNamesOneDriveSync.Contains(entry.Operation))
                {
                    addOrUpdateOneDriveSync(entry);
                }
            }
        }

        private void addOrUpdateOneDriveSync(CosmosAuditLogEntry auditEntry)
        {
            if (string.IsNullOrEmpty(auditEntry.UserId) || auditEntry.CreationTime == DateTime.MinValue)
            {
                return;
            }

            var eventTime = auditEntry.CreationTime;
            var user = auditEntry.UserId;

            _principalOneDriveSync.AddOrUpdate(user,
                 (key) => eventTime,
                 (key, oldDate) => oldDate < eventTime ? eventTime : oldDate);
        }

        private void addOrUpdateAdHocPrincipals(CosmosAuditLogEntry auditEntry)
        {
            if (string.IsNullOrEmpty(auditEntry.UserId) || auditEntry.CreationTime == DateTime.MinValue)
            {
                return;
            }

            var user = auditEntry.UserId;

            if (!user.StartsWith("urn:spo:guest"))
            {
                return;
            }

            var eventTime = auditEntry.CreationTime;

            _specificPrincipalLastLogIn.AddOrUpdate(user,
                 (key) => eventTime,
                 (key, oldDate) => oldDate < eventTime ? eventTime : oldDate);
        }

        public void UpdateAdHocPrincipalsLastLoggedIn()
        {
            if (_specificPrincipalLastLogIn.IsEmpty)
            {
                return;
            }

            using (var conn = SqlUtilities.PointSqlConnection())
            {
                SqlUtilities.OpenWithRetry(conn);

                // Uses the same procedure as UpdatePrincipalsAuditInfo, with name rows that carry
                // only LastLoggedIn.
                conn.Execute("[dbo].[UpdateTenantPrincipalsAuditInfo]", new
                {
                    TenantId = _tenant.DatabaseId,

                    PrincipalsAuditInfo = _specificPrincipalLastLogIn.Select(
                        obj => new SimplePrincipalTypeDTO
                        {
                            Name = obj.Key,
                            LastLoggedIn = obj.Value,
                        }).CopyToTable<SimplePrincipalTypeDTO>()

                }, commandType: CommandType.StoredProcedure);
            }

            _specificPrincipalLastLogIn.Clear();
        }
    }
}
