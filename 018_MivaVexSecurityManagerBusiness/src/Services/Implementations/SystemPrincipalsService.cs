namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    using System;
    using System.Collections.Generic;
    using global::MivaVex.SecurityManager.Base.Alerts;
    using global::MivaVex.SecurityManager.Base.Model;
    using global::MivaVex.SecurityManager.Business.Services.Contracts;

    /// <summary>
    /// Tells the platform's own accounts, which no report or sync keeps, and the groups
    /// SharePoint makes for sharing links ("SharingLinks.{item guid}.{kind}.{share id}") from
    /// real principals. Login names are compared ignoring case.
    /// </summary>
    public class SystemPrincipalsService : ISystemPrincipalsService
    {
        private const string SharingLinksGroupPrefix = "SharingLinks.";

        private static readonly HashSet<string> _systemAccounts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            @"SHAREPOINT\system",
            AlertSystemUsers.AppSharePoint
        };

        public bool ShouldIgnorePrincipal(string loginName)
        {
            return !string.IsNullOrEmpty(loginName) && _systemAccounts.Contains(loginName);
        }

        public bool ShouldIgnorePrincipal(ClientPrincipal principal)
        {
            return principal != null && ShouldIgnorePrincipal(principal.LoginName);
        }

        public bool IsSharingLinksGroup(string loginName)
        {
            return !string.IsNullOrEmpty(loginName) && loginName.StartsWith(SharingLinksGroupPrefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
