/*
 * Flattens a list of Graph groups into one list of Principal records for their members, their
 * owners and the groups themselves. Users and owners are mapped the same way and merged with
 * Union. Each group is then added as its own principal, and unified groups also get a separate
 * owners principal. The list is de-duplicated, principals with an empty Name are logged as a
 * warning, and only principals with a Name are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model.Manager.Processing;
using MivaVex.SecurityManager.Base.Model.Manager.Request;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Office365GroupsWorker.Model;
using MivaVex.SecurityManager.SPO.Business.Core;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.SPO.Services;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Utils
{
    public class GroupWorkerUtils
    {
        /// <summary>
        /// Expects a non-null groups list; a group whose Users or Owners is null adds nothing for
        /// that side instead of throwing.
        /// </summary>
        public static List<Principal> EnumerateAllPrincipalsInGroups(List<IMsGraphGroup> groups)
        {
            // PrincipalSPGuid is set only when the Id parses as a GUID. Entries whose
            // IsAadGroupType is true are typed SecurityGroup and never marked external. A missing
            // UserPrincipalName gives an empty Name, so that principal is dropped at the end.
            var allPrincipals = groups.SelectMany(g => g.Users?.Select(x =>
            {
                var principal = new Principal()
                {
                    Id = x.Id,
                    PrincipalSPGuid = Guid.TryParse(x.Id, out var y)? y : (Guid?)null,
                    DisplayName = x.DisplayName,
                    Email = x.Email,
                    ExternalUser = !x.IsAadGroupType() && ClientUser.IsUserExternal(x.UserPrincipalName),
                    Name = x.UserPrincipalName ?? "",
                    PrincipalTypeID = x.IsAadGroupType() ? (int)PrincipalTypeEnum.SecurityGroup : (int)PrincipalTypeEnum.User
                };
                return principal;
            }) ?? new List<Principal>()).Union(groups.SelectMany(g => g.Owners?.Select(x =>
            {
                // Owners are mapped exactly like users. Union then merges both sides and removes
                // duplicates under Principal's default equality.
                var principal = new Principal()
                {
                    Id = x.Id,
                    PrincipalSPGuid = Guid.TryParse(x.Id, out var y) ? y : (Guid?)null,
                    DisplayName = x.DisplayName,
                    Email = x.Email,
                    ExternalUser = !x.IsAadGroupType() && ClientUser.IsUserExternal(x.UserPrincipalName),
                    Name = x.UserPrincipalName ?? "",
                    PrincipalTypeID = x.IsAadGroupType() ? (int)PrincipalTypeEnum.SecurityGroup : (int)PrincipalTypeEnum.User
                };
                return principal;
            }) ?? new List<Principal>()));

            var principalsList = allPrincipals.ToList();
            // The group's own principal uses the identifier built with the false flag. Its type is
            // TeamsGroup or O365Group for unified groups, and SecurityGroup otherwise.
            foreach (var g in groups)
            {
                principalsList.Add(new Principal()
                {
                    Id = g.Id,
                    PrincipalSPGuid = Guid.TryParse(g.Id, out var pguid) ? (Guid?)pguid : (Guid?)null,
                    DisplayName = g.DisplayName,
                    ExternalUser = false,
                    Name = O365ModelHelper.GetSecurityGroupIdentifier(g, false),
                    PrincipalTypeID = MSGraphGroupHelpers.IsUnifiedGroup(g) 
                        ? ( g.IsTeamsGroup ? (int)PrincipalTypeEnum.TeamsGroup : (int)PrincipalTypeEnum.O365Group) 
                        : (int)PrincipalTypeEnum.SecurityGroup,
                    Email = g.Mail
                });

                // A unified group gets a second principal with the same Id and GUID, told apart by
                // the identifier built with the true flag and the " Owners" suffix. For example, a
                // group "Sales" yields both "Sales" and "Sales Owners".
                if (MSGraphGroupHelpers.IsUnifiedGroup(g))
                {
                    principalsList.Add(new Principal()
                    {
                        Id = g.Id,
                        PrincipalSPGuid = Guid.TryParse(g.Id, out var pguid2) ? (Guid?)pguid2 : (Guid?)null,
                        DisplayName = g.DisplayName + " Owners",
                        ExternalUser = false,
                        Name = O365ModelHelper.GetSecurityGroupIdentifier(g, true),
                        PrincipalTypeID = g.IsTeamsGroup ? (int)PrincipalTypeEnum.TeamsGroup : (int)PrincipalTypeEnum.O365Group,
                        Email = g.Mail
                    });
                }
            }

            // Distinct runs again because the group entries were added after the Union.
            principalsList = principalsList.Distinct().ToList();

            // The query is lazy, so it is evaluated once by Any and again by Select.
            var princWithNullName = principalsList.Where(p => string.IsNullOrEmpty(p.Name));
            if (princWithNullName.Any())
            {
                var princStringified = princWithNullName.Select(p => string.Join(",\t",
                    new[]
                    {
                            p.DisplayName,
                            p.Email,
                            p.PrincipalSPGuid.HasValue? p.PrincipalSPGuid.ToString() : "",
                            p.PrincipalTypeID.ToString(),
                    })).ToArray();

                // Each principal with no Name is written as one tab-separated line, with an empty
                // field when it has no GUID, before the final filter drops it.
                LogManager.WriteWarning(
                    $"Principals with Name = null:\n" +
                    $"DisplayName - Email - PrincipalSPGuid - PrincipalTypeID\n" +
                    $"{string.Join("\n", princStringified)}",
                    true,
                    false
                );
            }


            // assure we dont have empty prinicpals
            return principalsList.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
        }
    }
}
