/*
 * Marks an unauthorized attempt to read team settings and carries no message or data.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    public class GraphGetTeamSettingsUnauthorizedException : Exception
    {
        public GraphGetTeamSettingsUnauthorizedException()
        {
        }
    }
}
