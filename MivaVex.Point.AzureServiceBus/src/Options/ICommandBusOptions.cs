using System.Collections.Generic;

namespace MivaVex.Point.AzureServiceBus.Options
{
    /// <summary>
    /// The queues this process uses and how it uses each.
    /// </summary>
    public interface ICommandBusOptions
    {
        List<QueueParameters> Queues { get; set; }
    }
}
