using System;
using System.Threading;

namespace MivaVex.SPDocKit.Business.Utilities.Synchronization
{
    /// <summary>
    /// Holds the machine-wide mutex of the given name from its making until it is disposed; making
    /// one waits until no other holder is left. It is a mutex, so it is released on the thread that
    /// made it.
    /// </summary>
    public abstract class NamedMutexScope : IDisposable
    {
        private readonly Mutex _mutex;

        protected NamedMutexScope(string name)
        {
            _mutex = new Mutex(false, name);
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
