using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.Business.Exceptions.AutoDiscovery
{
    /// <summary>
    /// Occurs when there is an error in connecting to the config database.
    /// </summary>
    [Obsolete]
    public class ConfigDatabaseConnectionException: ApiException
    {
        /// <summary>
        /// The message is given by the caller and passed unchanged to ApiException.
        /// </summary>
        public ConfigDatabaseConnectionException(string message) : base(message)
        {
        }
    }
}
