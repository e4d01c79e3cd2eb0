/*
 * Pairs a user GUID with a directory role Id kept as a string.
 */
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Model
{
    public class UserRole
    {
        public Guid UserId { get; set; }
        
        public string RoleId { get; set; }
    }
}
