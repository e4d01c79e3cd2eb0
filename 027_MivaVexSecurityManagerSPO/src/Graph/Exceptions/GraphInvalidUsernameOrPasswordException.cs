/*
 * Obsolete API exception for a bad username or password, with no message of its own.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    [Obsolete]
    public class GraphInvalidUsernameOrPasswordException : ApiException
    {
        public GraphInvalidUsernameOrPasswordException()
        {
        }
    }
}
