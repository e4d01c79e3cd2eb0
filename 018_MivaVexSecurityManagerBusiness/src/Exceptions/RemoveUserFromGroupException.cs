/*
 * Parameterless exception that adds no message or data of its own.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class RemoveUserFromGroupException : Exception
    {
        public RemoveUserFromGroupException()
        {
        }
    }
}
