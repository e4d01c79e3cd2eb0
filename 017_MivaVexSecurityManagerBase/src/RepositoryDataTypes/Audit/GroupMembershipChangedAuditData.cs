/*
 * Group membership change audit record that extracts the target user from the Target JSON, an
 * array of {ID, Type} entries. TargetUserGuid takes the first GUID-parsable ID among entries whose
 * IsTargetUserUPN is false; TargetUser takes the first ID among entries where it is true. Both
 * re-parse Target on every read until they find a value to cache. On any exception they log it and
 * return null. ClientIP serves as the filter IP, and the target user type is always Unknown.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class GroupMembershipChangedAuditData : AuditData, IIpRangeFilterable, ITargetUserFilterable
    {
        /// <summary>
        /// Caches for the two Target-derived properties, set only once a Guid or a non-empty name
        /// has been found.
        /// </summary>
        private Guid? _targetUserGuid;
        private string _targetUser;

        public string ClientIP { get; set; }
        public string Target { get; set; }
        public string GroupID { get; set; }
        public string GroupDisplayName { get; set; }
        public string ResultStatus { get; set; }

        public bool IsSuccess => string.IsNullOrEmpty(ResultStatus) || string.Compare(ResultStatus, "Success", StringComparison.OrdinalIgnoreCase) == 0;
        public Guid? TargetUserGuid
        {
            get
            {
                if (_targetUserGuid.HasValue)
                {
                    return _targetUserGuid;
                }

                // Example: for Target [{"ID":"User","Type":0},{"ID":"User_<guid>","Type":0}], the
                // bare "User" entry is skipped, the prefix is stripped and the parsed Guid is
                // cached. If no ID parses, null is returned and the next read parses again.
                try
                {
                    var targetObject = JsonConvert.DeserializeObject<IEnumerable<TargetUserJsonValue>>(Target);
                    // Attempt to get user id, without IsTargetUserUPN
                    var targetUserIdsWithoutUPN = targetObject?.Where(tu => !tu.IsTargetUserUPN).Select(tu => tu.ID);
                    foreach (var id in targetUserIdsWithoutUPN)
                    {
                        if (!string.IsNullOrEmpty(id) && !string.Equals(id, "User", StringComparison.OrdinalIgnoreCase))
                        {
                            string actualId = id;
                            // There is a "User_" prepended to ID sometimes...
                            if (id.StartsWith("User_"))
                            {
                                actualId = id.Replace("User_", "");
                            }
                            if (Guid.TryParse(actualId, out var actualUserId))
                            {
                                _targetUserGuid = actualUserId;
                                break;
                            }
                        }
                    }

                    return _targetUserGuid;
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Failed to parse TargetUserGuid value for user", false);
                    return null;
                }
            }
        }

        public string IpAddress => ClientIP;

        public string TargetUser {
            get {
                if (!string.IsNullOrEmpty(_targetUser))
                {
                    return _targetUser;
                }

                try
                {
                    var targetObject = JsonConvert.DeserializeObject<IEnumerable<TargetUserJsonValue>>(Target);
                    var targetUserNamesWithUPN = targetObject?.Where(tu => tu.IsTargetUserUPN).Select(tu => tu.ID);
                    // FirstOrDefault yields null when no entry has IsTargetUserUPN true, and a
                    // null leaves the cache empty.
                    _targetUser = targetUserNamesWithUPN?.FirstOrDefault();
                    return _targetUser;
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Failed to parse Target value for user", false);
                    return null;
                }
            }
        }
        public AuditEventUserTypeEnum TargetUserType => AuditEventUserTypeEnum.Unknown;
    }
    

    public class TargetUserJsonValue
    {
        public string ID { get; set; }
        public int Type { get; set; }

        /// <summary>
        /// Type 5 is the only value counted as a UPN entry; entries of every other Type are treated
        /// as id candidates.
        /// </summary>
        public bool IsTargetUserUPN => Type == 5;
    }
}
