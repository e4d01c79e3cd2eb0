using System;
using System.Threading;

namespace MivaVex.SPDocKit.Business.Utilities.Synchronization
{
    /// <summary>
    /// Held by a process that puts a heavy load on SharePoint. Making one waits up to 30 minutes
    /// for another holder to finish, then goes on regardless.
    /// </summary>
    public class ServiceHeavyDutyProcessSync : IDisposable
    {
        private static readonly TimeSpan _wait = TimeSpan.FromMinutes(30);

        private readonly Mutex _mutex;
        private readonly bool _held;

        public ServiceHeavyDutyProcessSync()
        {
            _mutex = new Mutex(false, AppProperties.ApplicationNameAbbreviated + "HeavyDutyProcess");
            try
            {
                _held = _mutex.WaitOne(_wait);
            }
            catch (AbandonedMutexException)
            {
                _held = true;
            }
        }

        public void Dispose()
        {
            if (_held)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
