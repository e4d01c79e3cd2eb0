/*
 * Obsolete API exception for a team that was not found, and it carries no data.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    [Obsolete]
    public class GraphTeamNotFoundException : ApiException
    {
        public GraphTeamNotFoundException()
        {
        }
    }
}
