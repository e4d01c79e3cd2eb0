/*
 * Parameterless exception that carries no message; callers distinguish it by type.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class DeleteGroupException:Exception
    {
        public DeleteGroupException()
        {
        }
    }
}
