/*
 * Works out which site IDs a tenant's permissions-review or inactive-content task category
 * currently targets. It loads the category's stored target options and passes them to a targeting
 * manager chosen by the options' target type. Both methods return null when the tenant has no
 * stored options for the category. Both throw ArgumentOutOfRangeException for any target type
 * other than specific-site or dynamic. Managers are built fresh on each call from the injected
 * repositories and options service, so nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site.Options.DynamicSiteTargeting;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Implementations;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting
{
	/// <inheritdoc />
	public class TaskSiteTargetService : ITaskSiteTargetService
	{
		private readonly ISitesRepository _sitesRepository;
		private readonly ITenantRepository _tenantRepository;
		private readonly IGlobalOptionsService _globalOptionsService;
		private readonly ITaskRepository _taskRepository;

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public TaskSiteTargetService(
			ITaskRepository taskRepository,
			ISitesRepository sitesRepository,
			ITenantRepository tenantRepository,
			IGlobalOptionsService globalOptionsService)
		{
			_taskRepository = taskRepository;
			_sitesRepository = sitesRepository;
			_tenantRepository = tenantRepository;
			_globalOptionsService = globalOptionsService;
		}

		/// <summary>
		/// Get the site IDs which this task category is targeting currently.
		/// </summary>
		[Obsolete("This method should only be used in the Upgrade code for v18.")]
		public async Task<IEnumerable<int>> GetSiteIdsForPermissionsReview(int tenantId)
		{
			// When no options are stored for the category, the method returns null rather than an
			// empty sequence.
			var taskTargetOption = await _taskRepository.GetTaskTargetOptions(tenantId, TaskCategoryEnum.PermissionReview);

			if (taskTargetOption == null)
			{
				return null;
			}

			switch (taskTargetOption.TargetType)
			{
				case TaskTargetTypeEnum.SpecificSite:
					var specificSiteTargetManager = new SpecificSiteTargetManager(_sitesRepository);
					// The manager first converts the stored options into its own target
					// parameters, then resolves site IDs from those parameters.
					return await specificSiteTargetManager.GetSiteIds(specificSiteTargetManager.GetTargetParametersFromOptions(taskTargetOption));
				case TaskTargetTypeEnum.DynamicSiteTarget:
					var dynamicSiteTargetManager = new DynamicSiteTargetManager(_sitesRepository, _globalOptionsService);
					// Dynamic targeting also needs the tenant ID, and the options service is
					// passed to the manager's constructor.
					return await dynamicSiteTargetManager.GetSiteIds(tenantId, dynamicSiteTargetManager.GetTargetParametersFromOptions(taskTargetOption), false);
				default:
					throw new ArgumentOutOfRangeException(nameof(taskTargetOption.TargetType), taskTargetOption.TargetType, "Targeting not supported for category");
			}
		}

		/// <summary>
		/// Get the site IDs which this task category is targeting currently.
		/// </summary>
		public async Task<IEnumerable<int>> GetSiteIdsForInactiveCategory(int tenantId, bool isPreview = false)
		{
			var taskTargetOption = await _taskRepository.GetTaskTargetOptions(tenantId, TaskCategoryEnum.InactiveContent);
			if (taskTargetOption == null)
			{
				return null;
			}

			// The tenant is loaded only after options are known to exist, because its Teams chat
			// activity flag is needed by either manager below.
			var tenant = _tenantRepository.GetTenantById(tenantId);

			switch (taskTargetOption.TargetType)
			{
				case TaskTargetTypeEnum.SpecificSite:
					// For specific-site targeting this category uses the inactive-content manager,
					// which is given the tenant ID, the Teams flag and isPreview but not the
					// stored options; isPreview is forwarded unchanged in both cases.
					var specificSiteTargetManager = new InactiveContentTargetManager(_sitesRepository, _globalOptionsService);
					return await specificSiteTargetManager.GetSiteIds(tenantId, tenant.IsTeamsChatActivityEnabled, isPreview);
				case TaskTargetTypeEnum.DynamicSiteTarget:
					var dynamicSiteTargetManager = new DynamicSiteTargetManager(_sitesRepository, _globalOptionsService);
					return await dynamicSiteTargetManager.GetInactiveContentSiteIds(tenantId, dynamicSiteTargetManager.GetTargetParametersFromOptions(taskTargetOption), tenant.IsTeamsChatActivityEnabled, isPreview);
				default:
					throw new ArgumentOutOfRangeException(nameof(taskTargetOption.TargetType), taskTargetOption.TargetType, "Targeting not supported for category");
			}
		}
	}
}
