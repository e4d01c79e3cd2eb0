/*
 * Uses the base initializer unchanged, only passing the DatabaseInstallation through its
 * constructor.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Installation;

namespace MivaVex.SecurityManager.Business.Database
{
    public class DedicatedDatabaseInitializer : DatabaseInitializer
    {
        public DedicatedDatabaseInitializer(DatabaseInstallation dbInstallation) 
            : base(dbInstallation)
        {

        }
    }
}
