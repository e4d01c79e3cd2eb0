using System;
using System.Threading;

namespace MivaVex.SPDocKit.Business.Utilities.Synchronization
{
    /// <summary>
    /// Held while the service works on a snapshot or a job. Making one waits until no other holder
    /// is left; disposing it releases it. It is a mutex, so it is released on the thread that made
    /// it.
    /// </summary>
    public class ServiceWorkingSync : IDisposable
    {
        private readonly Mutex _mutex;

        public ServiceWorkingSync()
        {
            _mutex = new Mutex(false, AppProperties.ApplicationNameAbbreviated + "ServiceWorking");
            try
            {
                _mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // Its last holder ended without releasing it; it is now held here.
            }
        }

        public void Dispose()
        {
            _mutex.ReleaseMutex();
            _mutex.Dispose();
        }
    }
}
