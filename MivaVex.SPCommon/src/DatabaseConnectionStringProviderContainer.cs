/*
 * Keeps one process-wide holder for the provider of the application database's connection string.
 * A provider is registered on the shared Instance, and each read of ConnectionString asks that
 * provider again, so nothing is cached here. Reading before any Register call throws
 * InvalidOperationException.
 */
using System;

namespace MivaVex.SPCommon
{
    /// <summary>
    /// Holds the provider of the application database's connection string.
    /// </summary>
    public class DatabaseConnectionStringProviderContainer
    {
        private static readonly DatabaseConnectionStringProviderContainer _instance = new DatabaseConnectionStringProviderContainer();

        private IDatabaseConnectionStringProvider _provider;

        private DatabaseConnectionStringProviderContainer()
        {
        }

        public static DatabaseConnectionStringProviderContainer Instance
        {
            get { return _instance; }
        }

        public void Register(IDatabaseConnectionStringProvider provider)
        {
            _provider = provider;
        }

        public string ConnectionString
        {
            get
            {
                // Register(null) also leads here, since it clears the provider.
                if (_provider == null)
                {
                    throw new InvalidOperationException("No database connection string provider is registered.");
                }
                return _provider.GetConnectionString();
            }
        }
    }
}
