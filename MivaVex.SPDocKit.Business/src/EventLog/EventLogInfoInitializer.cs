/*
 * Builds a three-line description of the running application: its name and assembly version, its
 * execution context, and the machine's name, separated by CRLF.
 */
using System;
using MivaVex.Common.WindowsEventLog;

namespace MivaVex.SPDocKit.Business.EventLog
{
    public class EventLogInfoInitializer : IApplicationInfoInitializer
    {
        public string GetApplicationInfo()
        {
            return string.Format("Application: {0} {1}\r\nRunning as: {2}\r\nMachine: {3}",
                AppProperties.ApplicationName,
                typeof(AppProperties).Assembly.GetName().Version,
                AppProperties.ExecutionContext,
                Environment.MachineName);
        }
    }
}
