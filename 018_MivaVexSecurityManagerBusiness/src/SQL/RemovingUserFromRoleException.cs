using System;

namespace MivaVex.SecurityManager.Business.SQL
{
    /// <summary>
    /// Removing a login's user from a database role failed; the SQL error is the inner exception.
    /// </summary>
    public class RemovingUserFromRoleException : Exception
    {
        public RemovingUserFromRoleException(Exception innerException)
            : base("Removing the user from the database role failed.", innerException)
        {
        }
    }
}
