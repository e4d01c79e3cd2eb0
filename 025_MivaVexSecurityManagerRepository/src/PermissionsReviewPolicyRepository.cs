namespace MivaVex.SecurityManager.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO.Tasks;
    using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Enums.SPO;
    using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
    using MivaVex.SecurityManager.DataLayer;

    /// <summary>
    /// Permissions review policies of a tenant, the policy applied to each site (one at most), the
    /// users a site does not take as reviewers, and the tenant's review options. Each call opens and
    /// disposes its own context, so no tracked entity outlives a method.
    /// </summary>
    public class PermissionsReviewPolicyRepository : IPermissionsReviewPolicyRepository
    {
        /// <summary>
        /// Creator and last modifier names are read in the same query as the policy, so no
        /// principal entity is loaded.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPermissionsReviewPolicies(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                var policies = await context.PermissionReviewsPolicies
                    .Where(p => p.TenantId == tenantId)
                    .Select(p => new
                    {
                        Policy = p,
                        CreatedBy = p.CreatedByPrincipal.DisplayName,
                        LastModifiedBy = p.LastModifiedByPrincipal.DisplayName
                    })
                    .ToListAsync();

                // Enum casts and DTO mapping run in memory on the rows already loaded.
                return policies.Select(p => new PermissionsReviewPoliciesDTO
                {
                    Id = p.Policy.Id,
                    Name = p.Policy.Name,
                    CreatedById = p.Policy.CreatedById,
                    CreatedBy = p.CreatedBy,
                    ReviewScope = (ReviewScopeEnum)p.Policy.ReviewScope,
                    Recurrence = p.Policy.Recurrence,
                    NextReviewUTC = p.Policy.NextReviewUTC,
                    IsEnabled = p.Policy.IsEnabled,
                    LastModifiedById = p.Policy.LastModifiedById,
                    LastModifiedBy = p.LastModifiedBy,
                    LastModifiedOnUTC = p.Policy.LastModifiedOnUTC,
                    ContentLevel = p.Policy.ContentLevel,
                    ClassicSiteReviewers = (ReviewerSharePointRoleTypeEnum)p.Policy.ClassicSiteReviewerTypes,
                    UnifiedGroupSiteReviewers = (ReviewerSharePointRoleTypeEnum)p.Policy.TeamSiteReviewerTypes,
                    OneDriveReviewers = (ReviewerSharePointRoleTypeEnum)p.Policy.OneDriveReviewerTypes,
                    PrivateChannelReviewers = (ReviewerSharePointRoleTypeEnum)p.Policy.PrivateChannelReviewerTypes
                }).ToList();
            }
        }

        public async Task InsertPolicy(CreateEditPolicyActionDto createEditPolicyActionData)
        {
            using (var context = new SSMEntities())
            {
                // TenantId and CreatedById are set only on insert; setPolicyValues never touches
                // them, so edits keep the original tenant and creator.
                var policy = new PermissionReviewsPolicies
                {
                    TenantId = createEditPolicyActionData.TenantId,
                    CreatedById = createEditPolicyActionData.CreatedOrEditedById
                };
                // This also stamps the creator as last modifier, with the current UTC time.
                setPolicyValues(policy, createEditPolicyActionData);
                context.PermissionReviewsPolicies.Add(policy);

                await context.SaveChangesAsync();
            }
        }

        public async Task UpdatePolicy(CreateEditPolicyActionDto createEditPolicyActionData)
        {
            using (var context = new SSMEntities())
            {
                var policyId = createEditPolicyActionData.Data.DatabaseId;
                // Matching on the tenant as well means a policy id from another tenant is not
                // found, and FirstAsync throws instead of editing it.
                var policy = await context.PermissionReviewsPolicies
                    .FirstAsync(p => p.Id == policyId && p.TenantId == createEditPolicyActionData.TenantId);
                setPolicyValues(policy, createEditPolicyActionData);

                await context.SaveChangesAsync();
            }
        }

        public async Task UpdatePermissionsReviewPolicyNextReviewDate(int policyId, DateTime? nextReviewDateTime)
        {
            using (var context = new SSMEntities())
            {
                // Throws when the policy does not exist; a null date clears the next review.
                var policy = await context.PermissionReviewsPolicies.FirstAsync(p => p.Id == policyId);
                policy.NextReviewUTC = nextReviewDateTime;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The deleted policies are first taken off their sites, off the reviews they started and off
        /// the tenant's default, so that no row keeps pointing at them.
        /// </summary>
        public async Task DeletePolicies(DeletePolicyActionDto deletePolicyActionDto)
        {
            // A null list deletes nothing, since every query below then matches no rows.
            var policyIds = deletePolicyActionDto.DeletedPolicyIds ?? new List<int>();

            using (var context = new SSMEntities())
            {
                var policies = await context.PermissionReviewsPolicies
                    .Include(p => p.ConnectedSiteCollections)
                    .Include(p => p.PermissionReviews)
                    .Where(p => p.TenantId == deletePolicyActionDto.TenantId && policyIds.Contains(p.Id))
                    .ToListAsync();

                // Defaults pointing at the deleted policies are cleared in memory and saved with
                // the removal in the same SaveChanges, which EF runs in one transaction.
                var options = await context.PermissionsReviewOptions
                    .Where(o => o.DefaultPolicyId.HasValue && policyIds.Contains(o.DefaultPolicyId.Value))
                    .ToListAsync();
                options.ForEach(o => o.DefaultPolicyId = null);

                foreach (var policy in policies)
                {
                    // The links were loaded by Include, so Clear removes every join row before the
                    // policy row itself is removed.
                    policy.ConnectedSiteCollections.Clear();
                    policy.PermissionReviews.Clear();
                }

                context.PermissionReviewsPolicies.RemoveRange(policies);

                await context.SaveChangesAsync();
            }
        }

        public async Task SetPermissionsReviewPoliciesState(ChangePoliciesStateDTO changePoliciesStateDTO)
        {
            // A null list changes nothing.
            var policyIds = changePoliciesStateDTO.PolicyIds ?? new List<int>();

            using (var context = new SSMEntities())
            {
                var policies = await context.PermissionReviewsPolicies
                    .Where(p => p.TenantId == changePoliciesStateDTO.TenantId && policyIds.Contains(p.Id))
                    .ToListAsync();
                // Each policy gets the new state and is stamped with the editor and the current
                // UTC time.
                setPoliciesState(policies, changePoliciesStateDTO.IsEnabled, changePoliciesStateDTO.EditedById);

                await context.SaveChangesAsync();
            }
        }

        public async Task DisableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite)
        {
            using (var context = new SSMEntities())
            {
                // Only sites of the given tenant are touched; request entries for other sites are
                // ignored.
                foreach (var site in await loadSitesWithDisabledUsers(context, usersOnSite))
                {
                    var principalIds = usersOnSite.Principals.Where(p => p.SiteId == site.ID).Select(p => p.PrincipalId).ToList();
                    var alreadyDisabled = site.PermissionsReviewPolicyDisabledUsers.Select(p => p.PrincipalID).ToList();
                    // Except skips principals already disabled on the site, so no duplicate link
                    // is added, and it also drops ids repeated in the request.
                    var toDisable = principalIds.Except(alreadyDisabled).ToList();

                    // Ids with no matching principal are skipped without error. This runs one
                    // query per site.
                    foreach (var principal in await context.Principals.Where(p => toDisable.Contains(p.PrincipalID)).ToListAsync())
                    {
                        site.PermissionsReviewPolicyDisabledUsers.Add(principal);
                    }
                }

                await context.SaveChangesAsync();
            }
        }

        public async Task EnableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite)
        {
            using (var context = new SSMEntities())
            {
                foreach (var site in await loadSitesWithDisabledUsers(context, usersOnSite))
                {
                    var principalIds = usersOnSite.Principals.Where(p => p.SiteId == site.ID).Select(p => p.PrincipalId).ToList();

                    // ToList copies the matches first, because removing from the collection while
                    // enumerating it would throw. Ids not disabled on the site are ignored.
                    foreach (var principal in site.PermissionsReviewPolicyDisabledUsers.Where(p => principalIds.Contains(p.PrincipalID)).ToList())
                    {
                        site.PermissionsReviewPolicyDisabledUsers.Remove(principal);
                    }
                }

                await context.SaveChangesAsync();
            }
        }

        public async Task SetAllPermissionReviewPoliciesStates(int tenantId, bool isEnabled, int modifiedByPrincipalId)
        {
            using (var context = new SSMEntities())
            {
                // Every policy of the tenant is set, whatever its current state.
                var policies = await context.PermissionReviewsPolicies.Where(p => p.TenantId == tenantId).ToListAsync();
                setPoliciesState(policies, isEnabled, modifiedByPrincipalId);

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// A site holds one policy at most, so the policy replaces whatever policy the site had.
        /// </summary>
        public async Task ApplyPermissionsReviewPolicyOnSite(List<int> siteIds, int policyId)
        {
            using (var context = new SSMEntities())
            {
                // Throws before any site changes when the policy does not exist. Site ids that
                // match no site are skipped.
                var policy = await context.PermissionReviewsPolicies.FirstAsync(p => p.Id == policyId);
                var sites = await context.ConnectedSiteCollections
                    .Include(s => s.PermissionReviewsPolicies)
                    .Where(s => siteIds.Contains(s.ID))
                    .ToListAsync();

                foreach (var site in sites)
                {
                    // The current policies were loaded by Include, so Clear unlinks them and the
                    // site ends up with exactly this policy.
                    site.PermissionReviewsPolicies.Clear();
                    site.PermissionReviewsPolicies.Add(policy);
                }

                await context.SaveChangesAsync();
            }
        }

        public async Task RemovePermissionsReviewPolicyOnSite(List<int> siteIds)
        {
            using (var context = new SSMEntities())
            {
                var sites = await context.ConnectedSiteCollections
                    .Include(s => s.PermissionReviewsPolicies)
                    .Where(s => siteIds.Contains(s.ID))
                    .ToListAsync();

                // Only the links are removed; the policies themselves stay.
                sites.ForEach(s => s.PermissionReviewsPolicies.Clear());

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Every site of the tenant, with its policy where it has one (PolicyId null where not).
        /// </summary>
        public async Task<IEnumerable<PermissionReviewSitePolicyDTO>> GetPermissionsReviewSitesAndPolicies(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // FirstOrDefault relies on a site having one policy at most. The group id is cast
                // to int? so a site without a group yields null instead of failing to materialize.
                var sites = await context.ConnectedSiteCollections
                    .Where(s => s.TenantID == tenantId)
                    .Select(s => new
                    {
                        Site = s,
                        Policy = s.PermissionReviewsPolicies.FirstOrDefault(),
                        GroupId = s.ConnectedUnifiedGroups.Select(g => (int?)g.ID).FirstOrDefault()
                    })
                    .ToListAsync();

                // A null site type maps to the enum's zero value and a null site guid to
                // Guid.Empty.
                return sites.Select(s => new PermissionReviewSitePolicyDTO
                {
                    DatabaseId = s.Site.ID,
                    TenantId = s.Site.TenantID,
                    SharePointObjectID = s.Site.RootWebSPObjectID,
                    SiteName = s.Site.Name,
                    Url = s.Site.Url,
                    SiteType = (SiteTypeEnum)(s.Site.Type ?? 0),
                    SyncStatus = s.Site.SyncStatus,
                    LastCrawlStatus = s.Site.LastCrawlStatus,
                    StatusReason = s.Site.StatusReason,
                    State = (SiteStateEnum)s.Site.State,
                    Guid = s.Site.SiteGuid ?? Guid.Empty,
                    Template = s.Site.Template,
                    ExternalSharingCapability = (ExternalSharingCapabilityEnum?)s.Site.ExternalSharingCapability,
                    TimeCreated = s.Site.CreatedOn,
                    TimeDeleted = s.Site.DeletedOn,
                    GroupDatabaseId = s.GroupId,
                    PolicyId = s.Policy?.Id,
                    PolicyName = s.Policy?.Name,
                    PolicyIsEnabled = s.Policy?.IsEnabled ?? false
                }).ToList();
            }
        }

        public async Task<IEnumerable<SiteWithPolicy>> GetSitesWithPolicy(int tenantId, bool isPolicyEnabled)
        {
            using (var context = new SSMEntities())
            {
                // Sites with no policy never match; since a site holds one policy at most,
                // PolicyApplied is the name of the policy that matched.
                var sites = await context.ConnectedSiteCollections
                    .Where(s => s.TenantID == tenantId && s.PermissionReviewsPolicies.Any(p => p.IsEnabled == isPolicyEnabled))
                    .Select(s => new
                    {
                        s.ID,
                        s.Name,
                        s.Type,
                        s.Url,
                        s.ExternalSharingCapability,
                        PolicyApplied = s.PermissionReviewsPolicies.Select(p => p.Name).FirstOrDefault(),
                        GroupId = s.ConnectedUnifiedGroups.Select(g => (int?)g.ID).FirstOrDefault()
                    })
                    .ToListAsync();

                // A null type and a null sharing capability both map to the enum's zero value.
                return sites.Select(s => new SiteWithPolicy
                {
                    DatabaseId = s.ID,
                    Name = s.Name,
                    SiteType = (SiteTypeEnum)(s.Type ?? 0),
                    Url = s.Url,
                    SharingCapability = (ExternalSharingCapabilityEnum)(s.ExternalSharingCapability ?? 0),
                    PolicyApplied = s.PolicyApplied,
                    GroupId = s.GroupId
                }).ToList();
            }
        }

        public async Task SaveTriggeredPolicies(int reviewId, IEnumerable<int> policyIds)
        {
            // The sequence is enumerated once, here.
            var ids = policyIds.ToList();

            using (var context = new SSMEntities())
            {
                // Throws when the review does not exist.
                var review = await context.PermissionReviews
                    .Include(r => r.PermissionReviewsPolicies)
                    .FirstAsync(r => r.Id == reviewId);
                var linkedIds = review.PermissionReviewsPolicies.Select(p => p.Id).ToList();

                // Adds only policies not yet linked; existing links are never removed, and ids
                // with no policy are skipped.
                foreach (var policy in await context.PermissionReviewsPolicies.Where(p => ids.Contains(p.Id) && !linkedIds.Contains(p.Id)).ToListAsync())
                {
                    review.PermissionReviewsPolicies.Add(policy);
                }

                await context.SaveChangesAsync();
            }
        }

        public async Task SetPermissionsReviewOptions(PermissionsReviewOptionsDTO permissionsReviewOptionsDTO, int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // Creates the options row when the tenant has none; every field below is then
                // overwritten, including a null default policy.
                var options = await ensureOptions(context, tenantId);
                options.DefaultPolicyId = permissionsReviewOptionsDTO.SelectedDefaultPolicyId;
                options.StartTime = permissionsReviewOptionsDTO.StartDate;
                options.ReviewDurationInDays = permissionsReviewOptionsDTO.WorkDays;
                options.ShouldSendReminder = permissionsReviewOptionsDTO.ShouldSendReminder;
                options.ReminderDaysBeforeDueDate = permissionsReviewOptionsDTO.ReminderDaysBeforeDueDate;
                options.IsEnabled = permissionsReviewOptionsDTO.IsEnabled;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Null when the tenant has no stored options; callers take that as disabled.
        /// </summary>
        public async Task<PermissionsReviewOptionsDTO> GetPermissionsReviewOptions(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // A stored null IsEnabled reads as false.
                return await context.PermissionsReviewOptions
                    .Where(o => o.TenantID == tenantId)
                    .Select(o => new PermissionsReviewOptionsDTO
                    {
                        SelectedDefaultPolicyId = o.DefaultPolicyId,
                        StartDate = o.StartTime,
                        WorkDays = o.ReviewDurationInDays,
                        ShouldSendReminder = o.ShouldSendReminder,
                        ReminderDaysBeforeDueDate = o.ReminderDaysBeforeDueDate,
                        IsEnabled = o.IsEnabled ?? false
                    })
                    .FirstOrDefaultAsync();
            }
        }

        public async Task SetDefaultPolicy(int tenantId, int? defaultPolicyId)
        {
            // The options row is created if missing; only the default policy changes.
            using (var context = new SSMEntities())
            {
                (await ensureOptions(context, tenantId)).DefaultPolicyId = defaultPolicyId;

                await context.SaveChangesAsync();
            }
        }

        public async Task<int?> GetDefaultPolicyId(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // Null both when the tenant has no options row and when it has no default policy.
                return await context.PermissionsReviewOptions
                    .Where(o => o.TenantID == tenantId)
                    .Select(o => o.DefaultPolicyId)
                    .FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Null when no policy is applied to the site.
        /// </summary>
        public async Task<PermissionsReviewPolicyConfigDTO> GetPolicyConfigForSite(int siteId)
        {
            using (var context = new SSMEntities())
            {
                // Also null when the site does not exist.
                var policy = await context.ConnectedSiteCollections
                    .Where(s => s.ID == siteId)
                    .SelectMany(s => s.PermissionReviewsPolicies)
                    .Select(p => new { p.ReviewScope, p.ContentLevel })
                    .FirstOrDefaultAsync();

                return policy == null
                    ? null
                    : new PermissionsReviewPolicyConfigDTO { ReviewScope = (ReviewScopeEnum)policy.ReviewScope, ContentLevel = policy.ContentLevel };
            }
        }

        public async Task SetShouldSendReminder(int tenantId, bool shouldSendReminder)
        {
            // The options row is created if missing; only the reminder flag changes.
            using (var context = new SSMEntities())
            {
                (await ensureOptions(context, tenantId)).ShouldSendReminder = shouldSendReminder;

                await context.SaveChangesAsync();
            }
        }

        public async Task SetReviewDurationInDays(int tenantId, int reviewDuration)
        {
            using (var context = new SSMEntities())
            {
                (await ensureOptions(context, tenantId)).ReviewDurationInDays = reviewDuration;

                await context.SaveChangesAsync();
            }
        }

        public async Task<IEnumerable<SiteBlacklistedPrincipal>> GetAllBlacklistedPrincipals(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // One entry per pair of site and disabled principal.
                return await context.ConnectedSiteCollections
                    .Where(s => s.TenantID == tenantId)
                    .SelectMany(s => s.PermissionsReviewPolicyDisabledUsers, (s, p) => new SiteBlacklistedPrincipal { SiteId = s.ID, PrincipalId = p.PrincipalID })
                    .ToListAsync();
            }
        }

        public async Task<bool> IsPolicyAppliedToActiveSites(int policyId)
        {
            using (var context = new SSMEntities())
            {
                // False also when the policy does not exist. Only sites in the Alive state count.
                return await context.PermissionReviewsPolicies
                    .Where(p => p.Id == policyId)
                    .AnyAsync(p => p.ConnectedSiteCollections.Any(s => s.State == (int)SiteStateEnum.Alive));
            }
        }

        /// <summary>
        /// One entry per site and principal that holds one of the given per-site roles on one of the
        /// given sites. The SharePoint admin type comes from the site's administrator entries and the
        /// role; the entry is enabled by the policy when the site's policy takes that admin type as
        /// reviewer for the site's type.
        /// </summary>
        public async Task<IEnumerable<PermissionsReviewerEntry>> GetAllPermissionReviewers(int tenantId, IEnumerable<int> sideIds, IEnumerable<int> roleTypes)
        {
            // Duplicate site ids are dropped; role types are narrowed to short to compare with the
            // stored type column.
            var siteIds = sideIds.Distinct().ToList();
            var types = roleTypes.Select(t => (short)t).ToList();

            using (var context = new SSMEntities())
            {
                var roles = await context.RoleBaseSecurityRoles
                    .Where(r => r.ConnectedSiteCollection.TenantID == tenantId && siteIds.Contains(r.ConnectedSiteID) && types.Contains(r.RoleBaseSecurityType))
                    .Select(r => new { r.ConnectedSiteID, r.PrincipalID, r.RoleBaseSecurityType })
                    .ToListAsync();

                // The lookup gives an empty sequence for a pair with no administrator entry, so
                // that principal gets no administrator kinds from it. Anonymous type keys compare
                // by member values.
                var administrators = (await context.SharePointSiteAdministrators
                    .Where(a => siteIds.Contains(a.ConnectedSiteID))
                    .Select(a => new { a.ConnectedSiteID, a.PrincipalID, a.AdminType })
                    .ToListAsync())
                    .ToLookup(a => new { a.ConnectedSiteID, a.PrincipalID }, a => (AdminTypeEnum)a.AdminType);

                // Roles were filtered to these site ids, so every role's site is in this
                // dictionary.
                var sites = (await context.ConnectedSiteCollections
                    .Where(s => siteIds.Contains(s.ID))
                    .Select(s => new { s.ID, s.Type, Policy = s.PermissionReviewsPolicies.FirstOrDefault() })
                    .ToListAsync())
                    .ToDictionary(s => s.ID);

                // Tuples compare by value, so Contains matches on the site and principal ids.
                var blacklisted = new HashSet<Tuple<int, int>>((await context.ConnectedSiteCollections
                    .Where(s => siteIds.Contains(s.ID))
                    .SelectMany(s => s.PermissionsReviewPolicyDisabledUsers, (s, p) => new { SiteId = s.ID, p.PrincipalID })
                    .ToListAsync())
                    .Select(b => Tuple.Create(b.SiteId, b.PrincipalID)));

                return roles.Select(r =>
                {
                    var site = sites[r.ConnectedSiteID];
                    var siteType = (SiteTypeEnum)(site.Type ?? 0);
                    var roleType = (CollaboratorTypeEnum)r.RoleBaseSecurityType;
                    // Example: a primary administrator who also holds full control gets
                    // PrimaryAdministrator | FullControlOnSite; a policy that takes only
                    // FullControlOnSite for that site type still enables the entry, because the
                    // AND of the two is not None.
                    var adminType = getReviewerSharePointRoleType(siteType, roleType,
                        administrators[new { r.ConnectedSiteID, r.PrincipalID }]);

                    return new PermissionsReviewerEntry
                    {
                        ConnectedSiteID = r.ConnectedSiteID,
                        PrincipalId = r.PrincipalID,
                        RoleBaseSecurityType = roleType,
                        SharePointAdminType = adminType,
                        EnabledByPolicy = site.Policy != null && (getPolicyReviewerTypes(site.Policy, siteType) & adminType) != ReviewerSharePointRoleTypeEnum.None,
                        IsBlacklisted = blacklisted.Contains(Tuple.Create(r.ConnectedSiteID, r.PrincipalID))
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// The kinds of SharePoint administration a principal holds on a site: its administrator
        /// entries (primary, or secondary and the administrators group), a full control role, and
        /// for group and channel sites the administrator role as owners of the group or channel.
        /// </summary>
        private static ReviewerSharePointRoleTypeEnum getReviewerSharePointRoleType(SiteTypeEnum siteType, CollaboratorTypeEnum roleType, IEnumerable<AdminTypeEnum> adminTypes)
        {
            // Each administrator entry adds its kind; other admin types add nothing.
            var rtn = ReviewerSharePointRoleTypeEnum.None;

            foreach (var adminType in adminTypes)
            {
                if (adminType == AdminTypeEnum.Primary)
                {
                    rtn |= ReviewerSharePointRoleTypeEnum.PrimaryAdministrator;
                }
                else if (adminType == AdminTypeEnum.Secondary || adminType == AdminTypeEnum.SiteAdministratorGroup)
                {
                    rtn |= ReviewerSharePointRoleTypeEnum.SiteAdministratorsGroup;
                }
            }

            if (roleType == CollaboratorTypeEnum.FullControlOnRootWeb)
            {
                rtn |= ReviewerSharePointRoleTypeEnum.FullControlOnSite;
            }
            else if (roleType == CollaboratorTypeEnum.Administrator)
            {
                // The channel check comes first, so a site flagged both as private channel and as
                // team counts its administrators as channel owners only.
                if (siteType.HasFlag(SiteTypeEnum.PrivateChannel))
                {
                    rtn |= ReviewerSharePointRoleTypeEnum.ChannelOwners;
                }
                else if (siteType.HasFlag(SiteTypeEnum.Group) || siteType.HasFlag(SiteTypeEnum.Team))
                {
                    rtn |= ReviewerSharePointRoleTypeEnum.UnifiedGroupOwners;
                }
            }

            return rtn;
        }

        /// <summary>
        /// The reviewer types the policy takes for a site of the given type.
        /// </summary>
        private static ReviewerSharePointRoleTypeEnum getPolicyReviewerTypes(PermissionReviewsPolicies policy, SiteTypeEnum siteType)
        {
            // The order decides for sites with several flags: private channel, then OneDrive, then
            // group or team, and classic for all others.
            if (siteType.HasFlag(SiteTypeEnum.PrivateChannel))
            {
                return (ReviewerSharePointRoleTypeEnum)policy.PrivateChannelReviewerTypes;
            }

            if (siteType.HasFlag(SiteTypeEnum.OneDrive))
            {
                return (ReviewerSharePointRoleTypeEnum)policy.OneDriveReviewerTypes;
            }

            if (siteType.HasFlag(SiteTypeEnum.Group) || siteType.HasFlag(SiteTypeEnum.Team))
            {
                return (ReviewerSharePointRoleTypeEnum)policy.TeamSiteReviewerTypes;
            }

            return (ReviewerSharePointRoleTypeEnum)policy.ClassicSiteReviewerTypes;
        }

        private static void setPolicyValues(PermissionReviewsPolicies policy, CreateEditPolicyActionDto createEditPolicyActionData)
        {
            var data = createEditPolicyActionData.Data;

            policy.Name = data.Name;
            policy.ReviewScope = (int)data.ReviewScope;
            policy.Recurrence = data.Recurrence;
            policy.ContentLevel = data.ContentLevel;
            policy.IsEnabled = data.IsEnabled;
            // Reviewer flags are stored as bytes, so only flag values that fit in a byte are kept.
            policy.ClassicSiteReviewerTypes = (byte)data.ClassicSiteReviewers;
            policy.TeamSiteReviewerTypes = (byte)data.UnifiedGroupSiteReviewers;
            policy.OneDriveReviewerTypes = (byte)data.OneDriveReviewers;
            policy.PrivateChannelReviewerTypes = (byte)data.PrivateChannelReviewers;
            policy.LastModifiedById = createEditPolicyActionData.CreatedOrEditedById;
            // Every save of the values restamps the modifier and the time.
            policy.LastModifiedOnUTC = DateTime.UtcNow;
        }

        private static void setPoliciesState(List<PermissionReviewsPolicies> policies, bool isEnabled, int modifiedById)
        {
            foreach (var policy in policies)
            {
                policy.IsEnabled = isEnabled;
                policy.LastModifiedById = modifiedById;
                // Each policy reads the clock separately, so their times can differ slightly.
                policy.LastModifiedOnUTC = DateTime.UtcNow;
            }
        }

        private static Task<List<ConnectedSiteCollection>> loadSitesWithDisabledUsers(SSMEntities context, ChangeUsersAsReviewersActionDTO usersOnSite)
        {
            // Site ids come from the request entries; the tenant filter is applied below.
            var siteIds = usersOnSite.Principals.Select(p => p.SiteId).Distinct().ToList();

            // Include loads the disabled users, which both callers compare against and change.
            return context.ConnectedSiteCollections
                .Include(s => s.PermissionsReviewPolicyDisabledUsers)
                .Where(s => s.TenantID == usersOnSite.TenantId && siteIds.Contains(s.ID))
                .ToListAsync();
        }

        /// <summary>
        /// The tenant's options row; a tenant without one gets a new row starting today.
        /// </summary>
        private static async Task<PermissionsReviewOptions> ensureOptions(SSMEntities context, int tenantId)
        {
            // A new row is only added to the context; the caller's SaveChangesAsync stores it. Its
            // start time is midnight UTC of the current day.
            var options = await context.PermissionsReviewOptions.FirstOrDefaultAsync(o => o.TenantID == tenantId);

            if (options == null)
            {
                options = new PermissionsReviewOptions { TenantID = tenantId, StartTime = DateTime.UtcNow.Date };
                context.PermissionsReviewOptions.Add(options);
            }

            return options;
        }
    }
}
