using System;
using System.Diagnostics;
using System.IO;

namespace MivaVex.SPDocKit.Business.Maintenance
{
    /// <summary>
    /// Recycles the service process: starts the collector with /rs, which waits until no worker
    /// holds ServiceWorkingSync and then restarts the service.
    /// </summary>
    public class RecyclerScheduledTask
    {
        public const string CollectorFileName = "MivaVex.SPDocKit.Collector.exe";

        public void RunScheduledTask()
        {
            string collector = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CollectorFileName);
            if (!File.Exists(collector))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(collector, "/rs") { UseShellExecute = false, CreateNoWindow = true });
        }
    }
}
