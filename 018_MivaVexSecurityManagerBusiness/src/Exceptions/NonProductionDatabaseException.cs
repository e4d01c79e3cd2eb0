/*
 * Exception whose message states that the database is not a production database.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class NonProductionDatabaseException:Exception{
        public NonProductionDatabaseException():base("Cannot use this database, the database is not one of the production databases.")
        {
            
        }
    }
}
