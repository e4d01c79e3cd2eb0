/*
 * Marks a group lookup that found nothing and carries no message or data.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    public class GraphGroupNotFoundException : Exception
    {
        public GraphGroupNotFoundException()
        {
        }
    }
}
