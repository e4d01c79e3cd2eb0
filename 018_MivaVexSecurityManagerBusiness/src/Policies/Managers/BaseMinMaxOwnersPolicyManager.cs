/*
 * Enforces a policy that keeps each site's owner count within bounds, which subclasses supply
 * through getOwnersCountsFromOptions. getGroupsThatViolatePolicy passes those bounds to the
 * enforcement repository, and detection, processing and completion all reuse it to decide whether
 * a site still offends. DetectNewPolicyViolations records violations for newly offending sites and
 * opens resolver tasks for each group's owners. ProcessPolicyViolation routes an open violation by
 * status to the pending or delegated handler. Those handlers send reminders, wait out the
 * resolving period, then either close the violation or apply the configured automatic action.
 * Every method builds and returns the emails to send rather than sending them itself.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Email.Templates.Policies;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Managers
{
/// <summary>
/// Subclasses decide only the minimum and maximum owner counts; detection, reminders, escalation
/// and completion are shared here.
/// </summary>
public abstract class BaseMinMaxOwnersPolicyManager : PolicyManagerBase<GroupOwnersPolicyOptions>
{
private readonly ISitesRepository _sitesRepository;
private readonly IPolicyResolversService _policyResolversService;
private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
/// <summary>
/// Because the resource type is Site, every violation's ResourceId is a site id, which is why
/// results are keyed by SiteId below.
/// </summary>
public override PolicyResourceTypeEnum ResourceType
{
get
{
return PolicyResourceTypeEnum.Site;
}
}
protected BaseMinMaxOwnersPolicyManager(TenantInfo tenantInfo, GroupOwnersPolicyOptions policyOptions, IPolicyEnforcementRepository policyEnforcementRepository, IPrincipalRepository principalRepository, ISitesRepository sitesRepository, IPolicyActionManagerFactory policyActionManagerFactory, IDateTimeProvider dateTimeProvider, IPolicyResolversService policyResolversService, ISettingsService settingsService)
: base(tenantInfo, policyOptions, policyEnforcementRepository, principalRepository, dateTimeProvider, settingsService)
{
this._sitesRepository = sitesRepository;
this._policyActionManagerFactory = policyActionManagerFactory;
this._policyResolversService = policyResolversService;
}
/// <summary>
/// Sites that already have an active or ignored violation are removed before the check, so none
/// gets a second violation. For example, targets {1,2,3} with active {2} means only sites 1 and 3
/// are queried.
/// </summary>
public override async Task<IEnumerable<EmailRequestDTO>> DetectNewPolicyViolations(HashSet<int> targetResourceIds, HashSet<int> activeOrIgnoredPolicyResourceIds)
{
List<EmailRequestDTO> emailsToSend = new List<EmailRequestDTO>();
List<GroupThatViolatesOwnersCount> groupsThatViolatePolicy = (await getGroupsThatViolatePolicy(from x in targetResourceIds
where !activeOrIgnoredPolicyResourceIds.Contains(x)
select x)).ToList();
// Returning here skips the owner lookup and the violation inserts when nothing offends.
if (!groupsThatViolatePolicy.Any())
{
return emailsToSend;
}
FilterValue<int> firstFilter = new FilterValue<int> { 1 };
// All owners for every violating group are fetched in one call, filtered by the groups'
// OwnersPrincipalId values.
IEnumerable<PrincipalWithHierarchyInfo> ad = await this._principalRepository.GetGroupOwners(this._tenantInfo.DatabaseId, new FilterValue<int>(from g in groupsThatViolatePolicy
select g.OwnersPrincipalId), new FilterValue<int> { 2 }, firstFilter, CancellationToken.None, 32);
// Deleted owners and external users are dropped here, so they never become resolvers or receive
// emails.
IEnumerable<PrincipalWithHierarchyInfo> groupOwnersAdmins = from go in ad
where !go.IsDeleted && !go.ExternalUser
select go;
// The lookup is keyed by RootParentID and later indexed with OwnersPrincipalId, so grouping
// depends on RootParentID naming the owners principal. A missing key yields an empty sequence
// rather than an exception.
ILookup<int, PrincipalWithHierarchyInfo> groupOwnersGroupedByOwnersPrincipal = groupOwnersAdmins.ToLookup((PrincipalWithHierarchyInfo go) => go.RootParentID);
// A single timestamp is shared by the violation rows, their tasks and the emails, so all of them
// carry the same creation time.
DateTime utcTime = base._dateTimeProvider.UtcNow;
List<CreatedPolicyViolationResult> createdPolicyViolationEntries = (await base._policyEnforcementRepository.CreatePolicyViolations(base._tenantInfo.DatabaseId, from @group in groupsThatViolatePolicy
select this.mapPolicyViolationEntries(@group.SiteId), utcTime)).ToList();
// ToDictionary throws on a duplicate key, so the repository must return at most one row per
// SiteId.
Dictionary<int, GroupThatViolatesOwnersCount> groupsThatViolatePolicyBySiteId = groupsThatViolatePolicy.ToDictionary((GroupThatViolatesOwnersCount gv) => gv.SiteId);
List<CreatedPolicyViolationResolverTaskResult> createdTasks = new List<CreatedPolicyViolationResolverTaskResult>();
Dictionary<int, int> resourceIdByPolicyViolationId = new Dictionary<int, int>();
foreach (CreatedPolicyViolationResult groupViolation in createdPolicyViolationEntries)
{
// This indexer throws if a created violation's ResourceId is not one of the violating SiteIds. The
// loop therefore relies on CreatePolicyViolations echoing back the site ids it was given.
GroupThatViolatesOwnersCount violatingGroup = groupsThatViolatePolicyBySiteId[groupViolation.ResourceId];
IEnumerable<int> newResolvers = from g in groupOwnersGroupedByOwnersPrincipal[violatingGroup.OwnersPrincipalId]
select g.PrincipalID;
// Tasks are created once per violation, with that group's eligible owners as resolvers. A group
// with no eligible owners still triggers the call, with an empty resolver list.
createdTasks.AddRange(await base._policyEnforcementRepository.CreatePolicyViolationTasks(base._tenantInfo.DatabaseId, groupViolation.PolicyViolationId, this.createPolicyViolationTaskInfo(newResolvers, utcTime)));
// This map lets each created task be traced back to its site when the emails are built below.
resourceIdByPolicyViolationId.Add(groupViolation.PolicyViolationId, groupViolation.ResourceId);
}
PolicyViolationEmailCustomizationOptions customizationOptions = await this.getEmailCustomizationOptions();
createdTasks.ForEach(delegate(CreatedPolicyViolationResolverTaskResult task)
{
int resourceId;
// If a task's violation is not in the map, resourceId stays 0 and the group lookup normally leaves
// violatingGroup null.
resourceIdByPolicyViolationId.TryGetValue(task.PolicyViolationId, out resourceId);
GroupThatViolatesOwnersCount violatingGroup;
groupsThatViolatePolicyBySiteId.TryGetValue(resourceId, out violatingGroup);
// One creation email is produced per created task, not per violation.
emailsToSend.Add(OwnershipPolicyViolationEmailService.GenerateCreatedEmail(this._tenantInfo, task, violatingGroup, this._policyOptions, this.PolicyType, utcTime, customizationOptions));
});
return emailsToSend;
}
public override async Task<IEnumerable<EmailRequestDTO>> ProcessPolicyViolation(PolicyViolationInfo activePolicyViolation)
{
List<EmailRequestDTO> emailsToSend = new List<EmailRequestDTO>();
// A completed violation needs no further work and yields no emails.
if (activePolicyViolation.Status == TaskStatusEnum.Completed)
{
return emailsToSend;
}
DateTime utcTime = base._dateTimeProvider.UtcNow;
// Only unfinished resolvers are loaded, so reminders never go to someone whose task is done. With
// none left, nothing is sent.
List<PolicyViolationResolverInfo> resolvers = (await base._policyEnforcementRepository.GetPolicyViolationsTasksResolvers(new List<int>
{
activePolicyViolation.Id
}, includeCompletedResolvers: false)).ToList();
if (!resolvers.Any())
{
return emailsToSend;
}
List<SiteInfoBase> siteInfos = (await this._sitesRepository.GetBasicSiteInfosAsync(base._tenantInfo.DatabaseId, CancellationToken.None, new List<int>
{
activePolicyViolation.ResourceId
}, null)).ToList();
// siteInfo is null when the site is not found, and it is passed through to the email builders as
// is.
SiteInfoBase siteInfo = siteInfos.FirstOrDefault();
// Any status other than Pending or Delegated falls through both checks and returns an empty list.
if (activePolicyViolation.Status == TaskStatusEnum.Pending)
{
emailsToSend.AddRange(await this.handlePendingPolicy(activePolicyViolation, resolvers, siteInfo, utcTime));
}
if (activePolicyViolation.Status == TaskStatusEnum.Delegated)
{
emailsToSend.AddRange(await this.handleDelegatedPolicy(activePolicyViolation, resolvers, siteInfo, utcTime));
}
return emailsToSend;
}
/// <summary>
/// The steps run in a fixed order: reminder, then the resolving-period check, then a fresh
/// compliance check, then the automatic action. Reminder and period timing are judged from the
/// first resolver only.
/// </summary>
protected async Task<IEnumerable<EmailRequestDTO>> handlePendingPolicy(PolicyViolationInfo pendingViolationInfo, List<PolicyViolationResolverInfo> resolvers, SiteInfoBase siteInfo, DateTime dateTime)
{
List<EmailRequestDTO> emailsToSend = new List<EmailRequestDTO>();
if (this.shouldSendReminderEmail(resolvers.First()))
{
PolicyViolationEmailCustomizationOptions customizationOptions = await this.getEmailCustomizationOptions();
resolvers.ForEach(delegate(PolicyViolationResolverInfo resolver)
{
emailsToSend.Add(OwnershipPolicyViolationEmailService.GenerateReminderEmail(this._tenantInfo, pendingViolationInfo, this._policyOptions, resolver, siteInfo, dateTime, customizationOptions));
});
return emailsToSend;
}
// While the resolving period is still running and no reminder is due, nothing happens on this
// pass.
if (!this.isPolicyResolvingPeriodDone(resolvers.First()))
{
return emailsToSend;
}
// If the site has become compliant, the violation is closed without any automatic action. The
// compliance recheck is disabled here because it was just done.
if (!await this.doesResourceStillViolatePolicy(pendingViolationInfo.ResourceId))
{
emailsToSend.AddRange(await this.CompletePolicyViolation(null, pendingViolationInfo, null, checkIfPolicyIsCompliant: false));
return emailsToSend;
}
switch (base._policyOptions.AutomaticActionIfNotResolved)
{
// With no automatic action, the violation stays Pending and is evaluated again on later passes.
case PolicyAutomaticActionTypeEnum.None:
return emailsToSend;
// Delegation switches the status to Delegated and hands the task to new resolvers derived from the
// options and the current resolver ids. It returns without completing, so handleDelegatedPolicy
// takes over on later passes.
case PolicyAutomaticActionTypeEnum.Delegate:
{
PolicyViolationUpdateInfo updatedPolicyViolationInfo = new PolicyViolationUpdateInfo
{
Status = TaskStatusEnum.Delegated
};
IEnumerable<int> newResolversIds = await this._policyResolversService.GetPolicyViolationResolversIdsFromOptions(base._tenantInfo.DatabaseId, base._policyOptions, from x in resolvers
select x.PrincipalId);
NewPolicyViolationTaskInfo newPolicyViolationTaskInfo = this.createPolicyViolationTaskInfo(newResolversIds, dateTime);
IEnumerable<CreatedPolicyViolationResolverTaskResult> newResolversTasks = await base._policyEnforcementRepository.DelegatePolicyViolation(base._tenantInfo.DatabaseId, pendingViolationInfo.Id, updatedPolicyViolationInfo, newPolicyViolationTaskInfo, dateTime);
PolicyViolationEmailCustomizationOptions customizationOptions = await this.getEmailCustomizationOptions();
newResolversTasks.ForEach(delegate(CreatedPolicyViolationResolverTaskResult task)
{
emailsToSend.Add(OwnershipPolicyViolationEmailService.GenerateReassignEmail(this._tenantInfo, task, siteInfo, this._policyOptions, this.PolicyType, dateTime, customizationOptions));
});
return emailsToSend;
}
case PolicyAutomaticActionTypeEnum.SiteOptions:
{
// NumberOfOwners is the count of owners to keep.
int maxNumberOfOwners = base._policyOptions.NumberOfOwners;
IEnumerable<PrincipalOnSiteInfo> siteOwners = await this._sitesRepository.GetSiteOrGroupOwners(new List<int>
{
pendingViolationInfo.ResourceId
}, CancellationToken.None);
// Only enabled, undeleted owners are ranked; a null AccountEnabled counts as enabled. For example,
// with 5 such owners and NumberOfOwners 3, the 3 most recent logins stay owners and the other 2
// are turned into members.
List<int> exceedingOwnerIds = (from x in (from owner in siteOwners
where owner.AccountEnabled != false && !owner.IsDeleted
orderby owner.LastLoggedIn descending
select owner).Skip(maxNumberOfOwners)
select x.PrincipalID).ToList();
// The owner change runs as a backend action tied to this violation id, and execution then falls
// through to completion below.
await this._policyActionManagerFactory.CreateGroupOwnersPolicyActionManager(new PolicyActionParameters(new PointServiceUser())).ExecuteBackendAction(new GroupOwnersChangedPolicyActionDTO
{
TenantId = this._tenantInfo.DatabaseId,
TenantGuid = this._tenantInfo.TenantId.ToString(),
Url = null,
PolicyViolationId = pendingViolationInfo.Id,
OwnersToChangeToMembers = exceedingOwnerIds
});
break;
}
case PolicyAutomaticActionTypeEnum.ArchiveSite:
await this._policyActionManagerFactory.CreateArchiveSitePolicyActionManager(new PolicyActionParameters(new PointServiceUser())).ExecuteBackendAction(new PolicyBaseActionDTO
{
TenantId = this._tenantInfo.DatabaseId,
TenantGuid = this._tenantInfo.TenantId.ToString(),
Url = null,
PolicyViolationId = pendingViolationInfo.Id
});
break;
case PolicyAutomaticActionTypeEnum.DeleteSite:
await this._policyActionManagerFactory.CreateDeleteSitePolicyActionManager(new PolicyActionParameters(new PointServiceUser())).ExecuteBackendAction(new PolicyBaseActionDTO
{
TenantId = this._tenantInfo.DatabaseId,
TenantGuid = this._tenantInfo.TenantId.ToString(),
Url = null,
PolicyViolationId = pendingViolationInfo.Id
});
break;
default:
// An unsupported action throws before completion, so the violation stays Pending.
throw new ArgumentOutOfRangeException("Automatic action " + base._policyOptions.AutomaticActionIfNotResolved.GetDescription() + " is not supported for " + PolicyType.GetDescription() + " policy.");
}
// The site-options, archive and delete actions all end by completing the violation, without
// rechecking compliance.
emailsToSend.AddRange(await this.CompletePolicyViolation(null, pendingViolationInfo, null, checkIfPolicyIsCompliant: false));
return emailsToSend;
}
/// <summary>
/// Unlike the pending path, no automatic action follows delegation. Once the period ends, a
/// still-violating site leaves the violation Delegated with no emails, and a compliant one is
/// completed.
/// </summary>
private async Task<IEnumerable<EmailRequestDTO>> handleDelegatedPolicy(PolicyViolationInfo delegatedPolicyViolation, List<PolicyViolationResolverInfo> resolvers, SiteInfoBase siteInfo, DateTime dateTime)
{
List<EmailRequestDTO> emailsToSend = new List<EmailRequestDTO>();
if (this.shouldSendReminderEmail(resolvers.First()))
{
PolicyViolationEmailCustomizationOptions customizationOptions = await this.getEmailCustomizationOptions();
resolvers.ForEach(delegate(PolicyViolationResolverInfo resolver)
{
emailsToSend.Add(OwnershipPolicyViolationEmailService.GenerateReminderEmail(this._tenantInfo, delegatedPolicyViolation, this._policyOptions, resolver, siteInfo, dateTime, customizationOptions));
});
}
else if (this.isPolicyResolvingPeriodDone(resolvers.First()))
{
if (await this.doesResourceStillViolatePolicy(delegatedPolicyViolation.ResourceId))
{
return emailsToSend;
}
emailsToSend.AddRange(await this.CompletePolicyViolation(null, delegatedPolicyViolation, null, checkIfPolicyIsCompliant: false));
}
return emailsToSend;
}
/// <summary>
/// The default compliance check makes a user-initiated completion a no-op while the site still
/// violates. Internal callers skip the check and pass null for user and comment.
/// </summary>
public override async Task<IEnumerable<EmailRequestDTO>> CompletePolicyViolation(int? completedByUserId, PolicyViolationInfo policyViolation, string comment, bool checkIfPolicyIsCompliant = true)
{
List<EmailRequestDTO> emailsToSend = new List<EmailRequestDTO>();
if (policyViolation.Status == TaskStatusEnum.Completed || (checkIfPolicyIsCompliant && await this.doesResourceStillViolatePolicy(policyViolation.ResourceId)))
{
return emailsToSend;
}
DateTime utcTime = base._dateTimeProvider.UtcNow;
// The completion is saved before the site and resolvers are loaded, so the emails describe the
// resolved violation.
PolicyViolationInfo resolvedPolicyViolation = await this.completePolicyViolation(policyViolation.Id, utcTime, comment, completedByUserId);
List<SiteInfoBase> siteInfos = (await this._sitesRepository.GetBasicSiteInfosAsync(base._tenantInfo.DatabaseId, CancellationToken.None, new List<int>
{
policyViolation.ResourceId
}, null)).ToList();
SiteInfoBase siteInfo = siteInfos.FirstOrDefault();
// Completed resolvers are included here because completing the violation finishes their tasks.
List<PolicyViolationResolverInfo> resolvers = (await base._policyEnforcementRepository.GetPolicyViolationsTasksResolvers(new List<int>
{
policyViolation.Id
}, includeCompletedResolvers: true)).ToList();
// Only resolvers of the latest step are emailed, so after delegation only the delegated resolvers
// get the completion notice. If no notifiable resolvers remain, no completion email is sent.
if (!resolvers.Any())
{
return emailsToSend;
}
// With resolvers at steps 1, 1 and 2, latestStep is 2, so only the step-2 resolver gets a
// completion email.
int latestStep = resolvers.Max((PolicyViolationResolverInfo x) => x.Step);
IEnumerable<PolicyViolationResolverInfo> latestStepResolvers = from x in resolvers
where x.Step == latestStep
select x;
PolicyViolationEmailCustomizationOptions customizationOptions = await this.getEmailCustomizationOptions();
latestStepResolvers.ForEach(delegate(PolicyViolationResolverInfo resolver)
{
emailsToSend.Add(OwnershipPolicyViolationEmailService.GenerateCompletedEmail(this._tenantInfo, resolvedPolicyViolation, this._policyOptions, resolver, siteInfo, utcTime, customizationOptions));
});
return emailsToSend;
}
protected async Task<bool> doesResourceStillViolatePolicy(int targetResourceId)
{
// The site counts as still violating if the same bound query returns any row for this single id.
IEnumerable<GroupThatViolatesOwnersCount> groupThatViolates = await this.getGroupsThatViolatePolicy(new int[1] { targetResourceId });
return groupThatViolates.Any();
}
/// <summary>
/// Either bound may be null, and each is passed unchanged to the repository query.
/// </summary>
protected abstract (int? MinOwners, int? MaxOwners) getOwnersCountsFromOptions();
/// <summary>
/// The bounds are read on every call, so each check uses the current policy options.
/// </summary>
protected Task<IEnumerable<GroupThatViolatesOwnersCount>> getGroupsThatViolatePolicy(IEnumerable<int> targetResourceIds)
{
(int? minOwners, int? maxOwners) = getOwnersCountsFromOptions();
return base._policyEnforcementRepository.GetGroupsThatViolateSpecifiedOwnerCount(targetResourceIds, minOwners, maxOwners);
}
}
}
