/*
 * A principal row from the database: numeric key, directory GUID and deleted flag.
 */
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker
{
    class PrincipalInDatabase
    {
        public int DbID { get; set; }
        public Guid PrincipalGuid { get; set; }
        public bool IsDeleted { get; set; }
    }
}
