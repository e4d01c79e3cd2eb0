/*
 * Shared base for filters that keep or drop audit records by a user taken from each record through
 * the two abstract selectors. Filter passes everything through for a null or All selection;
 * otherwise filterAuditData picks internal, external, listed or excluded users. Named users are
 * resolved through the alert context into a case-insensitive set of names and external emails.
 * Records with no user name are kept under every selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    public abstract class UserFilterHandlerBase : AlertFilterHandlerBase<AlertUserSelectionDTO>
    {
        /// <summary>
        /// Used only to resolve principal ids for SpecificUsers and ExcludeUsers.
        /// </summary>
        protected IAlertContext _alertContext;

        protected abstract string userNameSelector(AuditData auditData);

        protected abstract AuditEventUserTypeEnum userTypeSelector(AuditData auditData);

        protected UserFilterHandlerBase(IAlertContext alertContext)
        {
            _alertContext = alertContext;
        }

        public override IEnumerable<AuditData> Filter(IEnumerable<AuditData> originalData, AlertUserSelectionDTO filterSelection)
        {
            if (filterSelection == null || filterSelection.Selection == AlertUserSelectionFilterEnum.All)
            {
                return originalData;
            }

            return filterAuditData(originalData, filterSelection);
        }

        protected IEnumerable<AuditData> filterAuditData(
            IEnumerable<AuditData> originalValues, AlertUserSelectionDTO userSelectionDTO
        )
        {
            switch (userSelectionDTO.Selection)
            {
                // InternalUsers and ExternalUsers materialize with ToList, so the selectors run
                // and may throw inside Filter. SpecificUsers and ExcludeUsers stay lazy.
                case AlertUserSelectionFilterEnum.InternalUsers:
                    return originalValues.Where(x =>
                    {
                        var userName = userNameSelector(x);

                        return string.IsNullOrEmpty(userName)
                               || isInternalUser(userName, userTypeSelector(x));
                    }).ToList();

                case AlertUserSelectionFilterEnum.ExternalUsers:
                    return originalValues.Where(x =>
                    {
                        var userName = userNameSelector(x);

                        return string.IsNullOrEmpty(userName) || !isInternalUser(userName, userTypeSelector(x));
                    }).ToList();

                case AlertUserSelectionFilterEnum.SpecificUsers:
                    // The name set is built once per call, before the returned sequence is
                    // enumerated.
                    var specificUsers = getUserNamesFromFilter(userSelectionDTO.SpecificUserPrincipalIds);

                    return originalValues.Where
                        (x =>
                        {
                            var userName = userNameSelector(x);
                            return string.IsNullOrEmpty(userName) || specificUsers.Contains(userName);
                        });

                case AlertUserSelectionFilterEnum.ExcludeUsers:
                    var excludedUsers = getUserNamesFromFilter(userSelectionDTO.SpecificUserPrincipalIds);

                    return originalValues.Where
                        (x =>
                        {
                            var userName = userNameSelector(x);
                            return string.IsNullOrEmpty(userName) || !excludedUsers.Contains(userName);
                        });

                default:
                    throw new ArgumentOutOfRangeException($"Invalid Selection type: {userSelectionDTO.Selection}");
            }
        }

        protected bool isInternalUser(string userName, AuditEventUserTypeEnum userType)
        {
            return !userName.Contains("#EXT#", StringComparison.OrdinalIgnoreCase)
                   && !userName.Contains("urn:spo:guest#", StringComparison.OrdinalIgnoreCase)
                   && userType != AuditEventUserTypeEnum.AnonymousLink;
        }

        private HashSet<string> getUserNamesFromFilter(List<int> selectedPrincipalIds)
        {
            // With no ids the set is empty. SpecificUsers then keeps only records without a user
            // name, and ExcludeUsers keeps all of them.
            if (selectedPrincipalIds.IsNullOrEmpty())
            {
                return new HashSet<string>();
            }

            var userNameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var selectedPrincipalInfos = _alertContext.GetPrincipalInfos(selectedPrincipalIds);

            // With AlertContext, ids missing from its principal dictionary are skipped, so unknown
            // ids add nothing.
            userNameSet.AddRange(_alertContext.GetPrincipalInfos(selectedPrincipalIds).Select(p => p.Name));

            // External principals also match by email, so a record that names such a user by
            // address is matched too. selectedPrincipalInfos is a lazy sequence and is evaluated
            // again here.
            var externalEmails = selectedPrincipalInfos
                .Where(p => p.ExternalUser && !string.IsNullOrEmpty(p.Email))
                .Select(p => p.Email);
            userNameSet.AddRange(externalEmails);

            return userNameSet;
        }
    }
}
