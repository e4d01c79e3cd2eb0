/*
 * Parameterless exception without a message; callers catch it by type.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class TeamTenantSettingsNotAvailableException: Exception
    {
        public TeamTenantSettingsNotAvailableException()
        {
        }
    }
}
