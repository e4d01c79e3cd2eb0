/*
 * Parameterless exception with default message, distinguished only by its type.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class RemoveSelfAdminRoleException : Exception
    {
        public RemoveSelfAdminRoleException()
        {
        }

    }

}
