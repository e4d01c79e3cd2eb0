/*
 * Holds one principal's last login time, which is required rather than nullable.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserLoginTime
    {
        public int PrincipalId { get; set; }

        public DateTime LastLoginTime { get; set; }
    }
}
