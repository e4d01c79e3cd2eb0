/*
 * Seeds default approval policies and Microsoft Team resource templates for a tenant, and records
 * that this was done in a global boolean option. EnsureInitialization reads the option and returns
 * at once if it is set. Otherwise it takes the instance's semaphore, checks the option again, and
 * calls createRequiredData. That method publishes three approval policies, looks up two owner
 * policies by name, and publishes three templates that reference those ids. The option is set only
 * after every step has succeeded, so a failure leaves it unset and the next call repeats the whole
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.EnsureAutoApprovalPolicy;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class ApprovalsAndProvisioningInitializer : IApprovalsAndProvisioningInitializer
    {
        /// <summary>
        /// How long a caller waits for the semaphore before giving up; 3 minutes becomes a
        /// 180-second TimeSpan in EnsureInitialization.
        /// </summary>
        private const int MinutesToWaitForEnsureLock = 3;

        private readonly IApprovalsModule _approvalsModule;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;

        /// <summary>
        /// Starts with one free slot and has a maximum of one, so only one caller at a time is
        /// inside the check-and-create block. It is an instance field, so it only serializes calls
        /// that go through the same initializer instance.
        /// </summary>
        private readonly SemaphoreSlim _ensureSemaphore = new SemaphoreSlim(1, 1);

        public ApprovalsAndProvisioningInitializer(IGlobalOptionsService globalOptionsService, IApprovalsModule approvalsModule, IProvisioningModule provisioningModule,
            IPolicyEnforcementRepository policyEnforcementRepository)
        {
            _approvalsModule = approvalsModule;
            _provisioningModule = provisioningModule;
            _globalOptionsService = globalOptionsService;
            _policyEnforcementRepository = policyEnforcementRepository;
        }

        /// <summary>
        /// Returns once the initialized option is true, either because it already was or because
        /// this call created the data and then set it. It throws InvalidOperationException if the
        /// lock is not acquired in time, and it passes on any exception from the modules.
        /// </summary>
        public async Task EnsureInitialization(int tenantId, int currentUserId, System.Guid currentUserAadId)
        {
            // Fast path: once initialization is done, callers read the option and return without
            // touching the semaphore.
            var approvalsAndProvisioningAreInitialized = await _globalOptionsService.GetOption_Bool(OptionIDEnum.ApprovalsAndProvisioningInitialized);

            if (approvalsAndProvisioningAreInitialized)
            {
                return;
            }

            // With a timeout, WaitAsync returns false when the time runs out instead of throwing,
            // so the result has to be checked.
            var locked = await _ensureSemaphore.WaitAsync(System.TimeSpan.FromMinutes(MinutesToWaitForEnsureLock));

            if (!locked)
            {
                // Only reached when no slot was free for the full 3 minutes, for example while
                // another call is still creating the data.
                throw new System.InvalidOperationException("Could not get a lock to ensure approvals and provisioning data");
            }

            try
            {
                // Second check under the lock: a caller that waited may find that the previous
                // holder has already finished and set the option, which avoids publishing
                // everything twice.
                var x = await _globalOptionsService.GetOption_Bool(OptionIDEnum.ApprovalsAndProvisioningInitialized);

                if (x)
                {
                    return;
                }

                // The data is created before the flag is written. If createRequiredData throws,
                // the flag stays false and the finally block still frees the lock.
                await createRequiredData(tenantId, currentUserId, currentUserAadId);

                await _globalOptionsService.UpdateOption(OptionIDEnum.ApprovalsAndProvisioningInitialized, true);
            }
            finally
            {
                // Runs on the early return, on success and on exceptions. It is reached only after
                // WaitAsync returned true, so it never releases a slot this call did not take.
                _ensureSemaphore.Release();
            }

        }

        /// <summary>
        /// Builds and runs the seed commands in order: three approval policies first, because their
        /// returned ids feed the templates; then the owner-policy lookup; then the three templates;
        /// and last the auto-approval policy.
        /// </summary>
        private async Task createRequiredData(int tenantId, int currentUserId, System.Guid currentUserAadId)
        {
            //Approval policies
            var managerApproval = new PublishApprovalPolicyCommand(tenantId, null, "Manager approval", "Approval process sent to manager of requester.",
                new List<ApprovalStageDefinitionDto>
                {
                    new ApprovalStageDefinitionDto
                    {
                        Name = "Stage 1",
                        ApproverRequirements = new List<ApproverRequirementDto>
                        {
                            new ApproverRequirementDto
                            {
                                // A single manager-approval requirement whose parameters carry the
                                // calling user's id under the key FallbackApproverId.
                                Type = ApproverRequirementType.ApprovedByManager.Id,
                                Params = new Dictionary<string, object>
                                {
                                    {"FallbackApproverId", currentUserId}
                                }
                            }
                        }
                    }
                }, new List<string>());


            // Two sequential stages: stage 1 is the same manager requirement with the current user
            // as FallbackApproverId, and stage 2 requires a Point administrator.
            var managerAndAdminApproval = new PublishApprovalPolicyCommand(tenantId, null, "Manager and admin approval",
                "Approval process sent to manager of requester and MivaVex Point administrator.", new List<ApprovalStageDefinitionDto>
                {
                    new ApprovalStageDefinitionDto
                    {
                        Name = "Stage 1",
                        ApproverRequirements = new List<ApproverRequirementDto>
                        {
                            new ApproverRequirementDto
                            {
                                Type = ApproverRequirementType.ApprovedByManager.Id,
                                Params = new Dictionary<string, object>
                                {
                                    {"FallbackApproverId", currentUserId}
                                }
                            }
                        }
                    },
                    new ApprovalStageDefinitionDto
                    {
                        Name = "Stage 2",
                        ApproverRequirements = new List<ApproverRequirementDto>
                        {
                            new ApproverRequirementDto
                            {
                                // The administrator requirement takes no parameters, so it gets an
                                // empty dictionary rather than null.
                                Type = ApproverRequirementType.ApprovedByPointAdmin.Id,
                                Params = new Dictionary<string, object>()
                            }
                        }
                    }
                }, new List<string>());

            // One stage with only the administrator requirement; its id becomes the approval
            // policy of the public team template.
            var adminApproval = new PublishApprovalPolicyCommand(tenantId, null, "Admin approval", "Approval process sent to MivaVex Point administrators.", new List<ApprovalStageDefinitionDto>
            {
                new ApprovalStageDefinitionDto
                {
                    Name = "Stage 1",
                    ApproverRequirements = new List<ApproverRequirementDto>
                    {
                        new ApproverRequirementDto
                        {
                            Type = ApproverRequirementType.ApprovedByPointAdmin.Id,
                            Params = new Dictionary<string, object>()
                        }
                    }
                }
            }, new List<string>());

            // Each ExecuteCommand returns the new policy's id. The three awaits run one after
            // another, so the policies are published in this order.
            var managerApprovalId = await _approvalsModule.ExecuteCommand(managerApproval);

            var manageAndAdminApprovalId = await _approvalsModule.ExecuteCommand(managerAndAdminApproval);

            var adminApprovalId = await _approvalsModule.ExecuteCommand(adminApproval);

            var policyInfo = await _policyEnforcementRepository.GetAllPolicies(tenantId, false);

            // Matching is by exact name. FirstOrDefault yields null when no policy has that name
            // and takes the first one when several do.
            var minimumTwoOwners = policyInfo.FirstOrDefault(x => x.Name == "Minimum 2 Owners");
            var maximumFiveOwners = policyInfo.FirstOrDefault(x => x.Name == "Maximum 5 Owners");

            // The two lists differ on purpose: policyIds gets both owner policies found, while
            // policyIdsForPrivateGroupTemplate gets only the minimum-owners one. Example: with ids
            // 4 and 7 found, they become [4, 7] and [4]; with neither found, both stay empty.
            var policyIds = new List<int>();
            var policyIdsForPrivateGroupTemplate = new List<int>();

            if (minimumTwoOwners != null)
            {
                policyIds.Add(minimumTwoOwners.Id);
                policyIdsForPrivateGroupTemplate.Add(minimumTwoOwners.Id);
            }
            if (maximumFiveOwners != null)
            {
                policyIds.Add(maximumFiveOwners.Id);
            }



            // Public team: approved by admins only, privacy false, the requester added as owner.
            // Requesters may update owners and members, while every other property is blocked. It
            // takes only the minimum-owners policy list.
            var publicTeam = new PublishResourceTemplateCommand(null, tenantId, "Public team", "For general topics accessible to the entire organization.",
                adminApprovalId, null, ResourceProvisionTypeEnum.MicrosoftTeam,
                new List<ITemplateProperty>
                {
                    new TemplateProperty<string>("msTemplateId", "standard", RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("privacy", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsOwner", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsOwner", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("showWorkspaceInOutlook", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("owners", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("members", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("managerOfRequesterAsOwnerFallback", new List<object>(), RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("managerOfRequesterAsMemberFallback", new List<object>(), RequesterPermissionLevelEnum.Block)
                }, policyIdsForPrivateGroupTemplate, "", "", currentUserId);

            // Department team: uses the manager-then-admin policy, sets privacy and
            // showWorkspaceInOutlook to true, and applies both owner policies.
            var departmentTeams = new PublishResourceTemplateCommand(null, tenantId, "Department team", "For team collaboration and activities.",
                manageAndAdminApprovalId, null, ResourceProvisionTypeEnum.MicrosoftTeam, new List<ITemplateProperty>
                {
                    new TemplateProperty<string>("msTemplateId", "standard", RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("privacy", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsOwner", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsOwner", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("showWorkspaceInOutlook", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("owners", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("members", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("managerOfRequesterAsOwnerFallback", new List<object>(), RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("managerOfRequesterAsMemberFallback", new List<object>(), RequesterPermissionLevelEnum.Block)
                }, policyIds, "", "", currentUserId);

            // Project team: uses the manager-only policy and a different msTemplateId. It adds
            // both requester and manager as owners, and puts the current user's directory id
            // string in the owner fallback list.
            var manageAProject = new PublishResourceTemplateCommand(null, tenantId, "Manage a project",
                "Co-ordinate your internal and external projects.", managerApprovalId, null, ResourceProvisionTypeEnum.MicrosoftTeam,
                new List<ITemplateProperty>
                {
                    new TemplateProperty<string>("msTemplateId", "com.microsoft.teams.template.ManageAProject", RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("privacy", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsOwner", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsOwner", true, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("includeManagerOfRequesterAsMember", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<bool>("showWorkspaceInOutlook", false, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("owners", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("members", new List<object>(), RequesterPermissionLevelEnum.Update),
                    new TemplateProperty<object>("managerOfRequesterAsOwnerFallback", new List<object>{currentUserAadId.ToString()}, RequesterPermissionLevelEnum.Block),
                    new TemplateProperty<object>("managerOfRequesterAsMemberFallback", new List<object>(), RequesterPermissionLevelEnum.Block)
                }, policyIds, "", "", currentUserId);

            // Templates are published after the policies whose ids they hold, in the order public,
            // department, project.
            await _provisioningModule.ExecuteCommand(publicTeam);
            await _provisioningModule.ExecuteCommand(departmentTeams);
            await _provisioningModule.ExecuteCommand(manageAProject);

            // Runs last, after all the policies and templates above have been published.
            await _approvalsModule.ExecuteCommand(new EnsureAutoApprovalPolicyCommand(tenantId));
        }
    }
}
