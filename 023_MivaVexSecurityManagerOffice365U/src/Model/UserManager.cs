/*
 * Pairs a user's ID with that user's manager ID.
 */
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Model
{
    class UserManager
    {
        public Guid UserID { get; set; }

        public Guid ManagerID { get; set; }
    }
}
