/*
 * Builds the Unity container once, through Lazy, on the first read of Container, starting from the
 * shared composition root and adding the migration tool's own registrations.
 */
using System;
using MivaVex.SecurityManager.Application.DI;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using Unity;

namespace MivaVex.Point.MigrationTool
{
    public static class UnityConfig
    {
        public static IUnityContainer Container => container.Value;

        private static Lazy<IUnityContainer> container = new Lazy<IUnityContainer>(configure);

        private static IUnityContainer configure()
        {
            IUnityContainer resultContainer = CompositionRoot.Configure();

            resultContainer.RegisterType<AuditService>();
            resultContainer.RegisterType<CosmosAuditService>();

            resultContainer.RegisterType<IIndexMigrationManager, IndexMigrationManager>();

            // Singleton so every resolve returns the same instance, the one on which Program calls
            // InitializeExecutor.
            resultContainer.RegisterSingleton<IMigrationCosmosClient, MigrationCosmosClient>();

            return resultContainer;
        }

    }
}
