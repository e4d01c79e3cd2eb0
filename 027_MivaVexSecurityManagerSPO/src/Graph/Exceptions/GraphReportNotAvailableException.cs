/*
 * Signals that a report cannot be produced for the tenant and uses a fixed message.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    public class GraphReportNotAvailableException : Exception
    {
        public GraphReportNotAvailableException() : base("This report is not avaliable for this tenant.")
        {
        }
    }
}
