/*
 * Parameterless exception that carries no message; only its type matters.
 */
using System;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class SPDocKitRoleSameNameException : Exception
    {

        public SPDocKitRoleSameNameException()
        {
        }
    }
}
