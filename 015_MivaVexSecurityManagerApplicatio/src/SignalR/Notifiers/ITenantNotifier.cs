/*
 * Sends tenant notifications carrying sync metadata from two worker return commands, each as an
 * awaitable Task.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus;
using MivaVex.SecurityManager.Office365UsersWorker.Bus;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    public interface ITenantNotifier
    {
        Task NotifyAutoDiscoverSyncMetaData(AutoDiscoverReturnCommand command);

        Task NotifyUsersSyncMetaData(CollectOffice365UsersReturnCommand command);
    }
}
