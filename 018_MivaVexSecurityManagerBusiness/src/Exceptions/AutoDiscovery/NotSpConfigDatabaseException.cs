using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.AutoDiscovery
{
    /// <summary>
    /// Occurs when the config database of sharepoint is not found.
    /// </summary>
    [Obsolete]
    public class NotSpConfigDatabaseException:ApiException{

        /// <summary>
        /// Carries no message; the type alone marks that the database is not a SharePoint config
        /// database.
        /// </summary>
        public NotSpConfigDatabaseException()
        {
        }
    }
}
