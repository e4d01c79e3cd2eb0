/*
 * Declares contracts for getting a regular or bulk Cosmos DB client, and for setting up and
 * resetting audit-log and computed-usage data.
 */
using System.Collections.Generic;
using Microsoft.Azure.Cosmos;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository.CosmosDbInfrastructure
{
	public interface ICosmosDbAccessor
	{
		CosmosClient GetClient();
		CosmosClient GetBulkClient();
	}

	public interface ICosmosDbInitializer
	{
		Task Init(List<Base.Audit.Model.ManagementConfigurationPropSettings> auditLogsPropertiesList);
		Task ResetAuditLogData(List<Base.Audit.Model.ManagementConfigurationPropSettings> auditLogsPropertiesList);
		Task ResetComputedUsageData();
	}
}
