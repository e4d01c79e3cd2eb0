using System;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class UsernameUtilities
    {
        /// <summary>
        /// Extracts Guid from user/group login name by parsing last '|' delimited value.
        /// </summary>
        /// <param name="loginName">Login name of user or group. for example: i:0#.f|membership|user.name@domain.com|FGE24FS@..</param>
        /// <returns></returns>
        public static Guid? ExtractGuidFromLoginName(string loginName)
        {
            // With no '|' in the name, LastIndexOf returns -1 and the whole name is parsed as a
            // Guid.
            if (String.IsNullOrEmpty(loginName) || !Guid.TryParse(loginName.Substring(loginName.LastIndexOf('|') + 1), out Guid guidId))
            {
                return null;
            }
            return guidId;
        }

    }
}
