/*
 * Exposes startup progress: whether the application is initializing, initialized or faulted, a
 * wait handle, the database state, and a settable fault message.
 */
using System.Threading;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Application
{
    public interface IApplicationInitializationState
    {
        bool Initializing { get; }

        bool Initialized { get; }

        bool FaultedOnStart { get; }

        WaitHandle InitializedWaitHandle { get; }

        DatabaseStateEnum DatabaseState { get; }

        string FaultMessage { get; set; }
    }
}
