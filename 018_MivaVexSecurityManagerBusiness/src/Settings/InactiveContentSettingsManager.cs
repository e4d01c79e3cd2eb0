/*
 * Reads and writes a tenant's inactive-content settings. These are split between a per-tenant
 * automation options entry, the targeting kept through the task repository, and global integer
 * options for the inactivity days and the due-date periods. GetSettings loads the automation entry
 * and returns built-in defaults when there is none; otherwise it merges the entry with the stored
 * targeting, the targeted-site count and the global options. SaveSettings compares the previously
 * read settings with the submitted ones, writes only the parts that differ, and reports to
 * analytics once if anything was written. Specific targeting is stored as a parameterless target
 * entry plus a site-id call, and is rebuilt into JSON parameters on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Options;

namespace MivaVex.SecurityManager.Business.Settings
{
    /// <summary>
    /// Keeps no state beyond the three injected services, so every call reads from and writes to
    /// the repository and the options service directly.
    /// </summary>
    public class InactiveContentSettingsManager
    {
        private readonly ITaskRepository _taskRepository;
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly IGlobalOptionsService _globalOptionsService;

        public InactiveContentSettingsManager(ITaskRepository taskRepository, ITaskSiteTargetService taskSiteTargetService, IGlobalOptionsService globalOptionsService)
        {
            _taskRepository = taskRepository;
            _taskSiteTargetService = taskSiteTargetService;
            _globalOptionsService = globalOptionsService;
        }

        public async Task<InactiveContentSettingsDto> GetSettings(TenantInfo tenantInfo)
        {
            // A null entry sends the caller to the defaults, which never query targeting or the
            // site target service.
            InactiveContentOptionsEntry automationOptions = await _taskRepository.GetInactiveContentAutomationOptions(tenantInfo.DatabaseId);

            if (automationOptions == null)
            {
                return getDefaultOptions(tenantInfo);
            }

            // Targeting may come back null with a count of 0, in which case TargetingSettings
            // below is left null rather than filled with defaults.
            var (targeting, targetedSitesCount) = await getTargetParametersAndCount(tenantInfo.DatabaseId, automationOptions);

            // SupportedActions is stored as an int and cast straight back to the flags enum, so
            // combined flags survive the round trip.
            InactiveContentSettingsDto settings = new InactiveContentSettingsDto
            {
                InactiveContentDays = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays),
                IsTeamsProtectedApiEnabled = tenantInfo.IsTeamsChatActivityEnabled,
                AutomationSettings = new InactiveContentAutomationSettingsDto
                {
                    IsEnabled = automationOptions.IsEnabled,
                    DueDatePeriod = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDatePeriod),
                    DueDateReminderPeriod = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDateReminderPeriod),
                    ShouldSendReminderBeforeDueDate = automationOptions.ShouldSendReminderBeforeDueDate,
                    SupportedActions = (InactiveContentActionsEnum)automationOptions.SupportedActions,
                    TargetingSettings = targeting == null ? null : new ExtendedTaskTargetOptionsDTO
                    {
                        TargetType = targeting.TargetType,
                        TargetParameters = targeting.TargetParameters,
                        TaskCategory = targeting.TaskCategory,
                        TargetedSitesCount = targetedSitesCount
                    }
                },
                EmailSettings = new InactiveContentEmailSettingsDTO
                {
                    CustomMessage = automationOptions.EmailCustomMessage,
                    CustomSubject = automationOptions.EmailCustomSubject
                }
            };

            return settings;
        }

        /// <summary>
        /// Used only when no automation entry exists: automation off, reminder on, all three
        /// workspace kinds as actions, and dynamic targeting over inactive document workspaces,
        /// point workspaces and teams. Because this method is not async, the three option reads are
        /// waited on synchronously.
        /// </summary>
        private InactiveContentSettingsDto getDefaultOptions(TenantInfo tenantInfo)
        {
            return new InactiveContentSettingsDto
            {
                InactiveContentDays = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays).GetAwaiter().GetResult(),
                IsTeamsProtectedApiEnabled = tenantInfo.IsTeamsChatActivityEnabled,
                AutomationSettings = new InactiveContentAutomationSettingsDto
                {
                    IsEnabled = false,
                    DueDatePeriod = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDatePeriod).GetAwaiter().GetResult(),
                    DueDateReminderPeriod = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDueDateReminderPeriod).GetAwaiter().GetResult(),
                    ShouldSendReminderBeforeDueDate = true,
                    SupportedActions = InactiveContentActionsEnum.PointWorkspaces | InactiveContentActionsEnum.DocumentWorkspace | InactiveContentActionsEnum.Teams,
                    TargetingSettings = new ExtendedTaskTargetOptionsDTO
                    {
                        TargetType = TaskTargetTypeEnum.Dynamic,
                        TaskCategory = TaskCategoryEnum.InactiveContent,
                        TargetParameters = JsonConvert.SerializeObject(new DynamicSiteTargetOptions
                        {
                            SelectedSiteTypes = new List<SiteTypeEnum>
                            {
                                SiteTypeEnum.DocumentWorkspace,
                                SiteTypeEnum.PointWorkspace,
                                SiteTypeEnum.Team
                            },
                            OnlyInactiveSites = true
                        }, Formatting.None, new JsonSerializerSettings
                        {
                            ContractResolver = new CamelCasePropertyNamesContractResolver(),
                            NullValueHandling = NullValueHandling.Ignore
                        })
                    }
                },
                EmailSettings = new InactiveContentEmailSettingsDTO()
            };
        }

        /// <summary>
        /// The comparisons assume oldSettings is what GetSettings returned for the same tenant.
        /// newSettings.InactiveContentSettings and its AutomationSettings must be non-null, and
        /// when automation is being enabled so must its TargetingSettings, which are dereferenced
        /// without checks.
        /// </summary>
        public async Task SaveSettings(TenantInfo tenantInfo, InactiveContentSettingsDto oldSettings, Base.DTO.Settings.SettingsDto newSettings, IAnalyticsMonitor analyticsMonitor)
        {
            var inactiveContentSettings = newSettings.InactiveContentSettings;
            var oldAutomationSettings = oldSettings.AutomationSettings;

            bool wasSettingsUpdated = false;

            // The inactivity day count is saved whether or not automation is enabled.
            if (oldSettings.InactiveContentDays != inactiveContentSettings.InactiveContentDays)
            {
                await _globalOptionsService.UpdateOption(OptionIDEnum.InactiveContentDays, newSettings.InactiveContentSettings.InactiveContentDays);
                wasSettingsUpdated = true;
            }

            // Automation counts as off unless the enterprise access settings exist and enable
            // point collaborators. For example, a null EnterpriseAccessSettings gives null, then
            // false through the ??, and the disable branch runs even if the submitted automation
            // flag is true.
            if (!(newSettings.AccessSettings.EnterpriseAccessSettings?.IsPointCollaboratorsEnabled ?? false) ||
                !newSettings.InactiveContentSettings.AutomationSettings.IsEnabled)
            {
                // Writes only on an enabled-to-disabled transition; an already disabled tenant
                // gets no write. The old supported actions are kept, AutoSelectNewResources is
                // cleared, and the stored targeting is left as it was.
                if (oldAutomationSettings.IsEnabled)
                {
                    var automationOptions = new InactiveContentOptionsEntry
                    {
                        TenantId = tenantInfo.DatabaseId,
                        IsEnabled = false,
                        SupportedActions = (int)oldAutomationSettings.SupportedActions,
                        AutoSelectNewResources = false
                    };
                    await _taskRepository.SaveInactiveContentAutomationOptions(automationOptions);
                    wasSettingsUpdated = true;
                }
            }
            else
            {
                bool updateAutoSelectNewResources = false;
                // Parsed before the change check so the value is ready for the options entry write
                // even when targeting itself is unchanged.
                var newAutoSelectNewResources = getAutoSelectNewResourcesFromTargetParameters(inactiveContentSettings.AutomationSettings.TargetingSettings);

                // Target parameters are compared as raw strings, so the same targeting serialized
                // differently still counts as a change and is rewritten.
                if (!oldAutomationSettings.IsEnabled ||
                    oldAutomationSettings.TargetingSettings == null ||
                    oldAutomationSettings.TargetingSettings.TargetType != inactiveContentSettings.AutomationSettings.TargetingSettings.TargetType ||
                    oldAutomationSettings.TargetingSettings.TargetParameters != inactiveContentSettings.AutomationSettings.TargetingSettings.TargetParameters)
                {
                    // Forces the options entry to be rewritten below so its AutoSelectNewResources
                    // matches the newly saved targeting.
                    updateAutoSelectNewResources = true;

                    // Specific targeting goes through a separate path that stores the site list
                    // apart from the target entry; dynamic targeting is saved with its parameters
                    // as given.
                    if (inactiveContentSettings.AutomationSettings.TargetingSettings.TargetType == TaskTargetTypeEnum.Specific)
                    {
                        await saveSpecificTargetOptions(tenantInfo.DatabaseId, inactiveContentSettings.AutomationSettings.TargetingSettings);
                    }
                    else
                    {
                        await _taskRepository.SaveTaskTargetOptions(tenantInfo.DatabaseId, inactiveContentSettings.AutomationSettings.TargetingSettings);
                    }

                    wasSettingsUpdated = true;
                }

                // Any of these differences rewrites the whole entry with IsEnabled true, so all
                // fields are taken from the submitted settings, not just the one that changed.
                if (!oldAutomationSettings.IsEnabled || 
                    oldAutomationSettings.SupportedActions != inactiveContentSettings.AutomationSettings.SupportedActions ||
                    oldAutomationSettings.ShouldSendReminderBeforeDueDate != inactiveContentSettings.AutomationSettings.ShouldSendReminderBeforeDueDate ||
                    updateAutoSelectNewResources ||
                    !oldSettings.EmailSettings.Equals(newSettings.InactiveContentSettings.EmailSettings))
                {
                    var automationOptions = new InactiveContentOptionsEntry
                    {
                        TenantId = tenantInfo.DatabaseId,
                        IsEnabled = true,
                        SupportedActions = (int)inactiveContentSettings.AutomationSettings.SupportedActions,
                        ShouldSendReminderBeforeDueDate = inactiveContentSettings.AutomationSettings.ShouldSendReminderBeforeDueDate,
                        AutoSelectNewResources = newAutoSelectNewResources,
                        EmailCustomMessage = newSettings.InactiveContentSettings.EmailSettings.CustomMessage,
                        EmailCustomSubject = newSettings.InactiveContentSettings.EmailSettings.CustomSubject                        
                    };
                    await _taskRepository.SaveInactiveContentAutomationOptions(automationOptions);
                    wasSettingsUpdated = true; 
                }

                // The due date period and the reminder period are persisted to global options.
                if (!oldAutomationSettings.IsEnabled || inactiveContentSettings.AutomationSettings.DueDatePeriod != oldAutomationSettings.DueDatePeriod)
                {
                    // On the transition from disabled to enabled, both periods are written even if
                    // their values did not change.
                    await _globalOptionsService.UpdateOption(OptionIDEnum.InactiveContentDueDatePeriod, inactiveContentSettings.AutomationSettings.DueDatePeriod);
                    wasSettingsUpdated = true;
                }

                if (!oldAutomationSettings.IsEnabled || inactiveContentSettings.AutomationSettings.DueDateReminderPeriod != oldAutomationSettings.DueDateReminderPeriod)
                {
                    await _globalOptionsService.UpdateOption(OptionIDEnum.InactiveContentDueDateReminderPeriod, inactiveContentSettings.AutomationSettings.DueDateReminderPeriod);
                    wasSettingsUpdated = true;
                }
            }

            // Reported once with the submitted settings, however many of the writes above ran.
            if (wasSettingsUpdated)
            {
                analyticsMonitor.ReportContentLifecycleSettingsState(inactiveContentSettings, tenantInfo.DatabaseId);
            }
        }

        /// <summary>
        /// The parameters are parsed before anything is saved, so a string that cannot be parsed
        /// fails before either write. The target entry is stored with null parameters, and the
        /// selected site ids are passed separately to the lifecycle-renewal call;
        /// getTargetParametersAndCount rebuilds the parameters on read.
        /// </summary>
        private async Task saveSpecificTargetOptions(int tenantId, ExtendedTaskTargetOptionsDTO targetSettings)
        {
            SpecificSiteTargetOptions specificSiteParams = JsonConvert.DeserializeObject<SpecificSiteTargetOptions>(targetSettings.TargetParameters, AppProperties.DefaultJsonFormater);

            await _taskRepository.SaveTaskTargetOptions(tenantId, new ExtendedTaskTargetOptionsDTO
            {
                TargetType = targetSettings.TargetType,
                TaskCategory = targetSettings.TaskCategory,
                TargetParameters = null
            });
            await _taskRepository.SetIsAutomaticLifecycleRenewalEnabled(tenantId, specificSiteParams.SiteIds);
        }

        /// <summary>
        /// Returns (null, 0) when no inactive-content targeting is stored. For dynamic targeting
        /// the stored parameters are returned as is, with the count of site ids from the target
        /// service.
        /// </summary>
        private async Task<(TaskTargetOptionsDTO, int)> getTargetParametersAndCount(int tenantId, InactiveContentOptionsEntry inactiveContentOptions)
        {
            TaskTargetOptionsDTO targeting = await _taskRepository.GetTaskTargetOptions(tenantId, TaskCategoryEnum.InactiveContent);

            if (targeting == null)
            {
                return (null, 0);
            }

            // Read before the target type is checked because both the dynamic count and the
            // specific site list come from this result.
            IEnumerable<int> targetedSiteIds = await _taskSiteTargetService.GetSiteIdsForInactiveCategory(tenantId, true);

            if (targeting.TargetType == TaskTargetTypeEnum.Dynamic)
            {
                return (targeting, targetedSiteIds.Count());
            }

            // For specific targeting the stored parameters were saved as null, so they are rebuilt
            // from the current site ids and the entry's AutoSelectNewResources flag; three
            // returned ids give a count of 3.
            SpecificSiteTargetOptions options = new SpecificSiteTargetOptions
            {
                SiteIds = targetedSiteIds.ToList(),
                AutoSelectNewResources = inactiveContentOptions.AutoSelectNewResources
            };
            // Serialized with camel-cased names and nulls omitted, matching the shape the defaults
            // produce for dynamic targeting.
            targeting.TargetParameters = JsonConvert.SerializeObject(options, Formatting.None, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore
            });

            return (targeting, options.SiteIds.Count);
        }

        /// <summary>
        /// Dynamic targeting never auto-selects new resources. For specific targeting a missing
        /// flag in the JSON reads as false.
        /// </summary>
        private bool getAutoSelectNewResourcesFromTargetParameters(ExtendedTaskTargetOptionsDTO targetSettings)
        {
            if (targetSettings.TargetType == TaskTargetTypeEnum.Dynamic)
            {
                return false;
            }

            SpecificSiteTargetOptions specificSiteParams = JsonConvert.DeserializeObject<SpecificSiteTargetOptions>(targetSettings.TargetParameters, AppProperties.DefaultJsonFormater);

            return specificSiteParams.AutoSelectNewResources ?? false;
        }
    }
}
