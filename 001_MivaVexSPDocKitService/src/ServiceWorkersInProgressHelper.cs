/*
 * Keeps one ServiceWorkingSync object alive for as long as at least one registered worker thread
 * is alive. A dedicated holder thread creates the object and then blocks on a semaphore. When the
 * last worker goes away, the semaphore is released and the holder disposes the object, so creation
 * and disposal happen on the same thread whichever workers register or leave.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MivaVex.SPDocKit.Business.Utilities;
using MivaVex.SPDocKit.Business.Utilities.Synchronization;

namespace MivaVex.SPDocKit.Service
{
    internal class ServiceWorkersInProgressHelper
    {
        private static readonly object _initSyncObject = new object();
        private static ServiceWorkersInProgressHelper _instance;
        private readonly List<Thread> _workerThreads = new List<Thread>();
        private Thread _mutexThread;
        private Semaphore _semaphore;

        private ServiceWorkingSync _serviceWorkingMutex;

        private ServiceWorkersInProgressHelper()
        {
        }

        public static ServiceWorkersInProgressHelper Instance
        {
            get
            {
                if (_instance == null)
                    lock (_initSyncObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new ServiceWorkersInProgressHelper();
                        }
                    }
                return _instance;
            }
        }

        public void RegisterCurrentWorkerThread()
        {
            // Locking on the singleton serializes list changes and the state check across all
            // workers.
            lock (_instance)
            {
                _workerThreads.Add(Thread.CurrentThread);
            }
            RefreshWorkerThreadState();
        }

        public void RemoveCurrentWorkerThread()
        {
            lock (_instance)
            {
                _workerThreads.Remove(Thread.CurrentThread);
            }
            RefreshWorkerThreadState();
        }

        public void RefreshWorkerThreadState()
        {
            lock (_instance)
            {
                // Dead threads are pruned so that a worker that ended without calling
                // RemoveCurrentWorkerThread does not keep the sync object held.
                _workerThreads.RemoveAll(x => !x.IsAlive);
                if (_workerThreads.Count == 0 && (_mutexThread != null && _mutexThread.IsAlive))
                {
                    disposeMutex();
                    return;
                }
                if (_workerThreads.Any(x => x.IsAlive) && (_mutexThread == null || !_mutexThread.IsAlive))
                {
                    acquireMutex();
                }
            }
        }

        private void acquireMutex()
        {
            _mutexThread = new Thread(threadWork);
            // The count starts at zero with a maximum of one, so threadWork blocks until
            // disposeMutex releases it once.
            _semaphore = new Semaphore(0, 1);
            _mutexThread.Start();
        }

        private void disposeMutex()
        {
            if (_semaphore != null)
            {
                _semaphore.Release();
                // Joining before disposing the semaphore ensures the holder has disposed the sync
                // object and is no longer waiting. The finished thread then reports IsAlive false,
                // which lets a later registration start a new holder.
                _mutexThread.Join();
                _semaphore.Dispose();
                _semaphore = null;
            }
        }

        private void threadWork()
        {
            _serviceWorkingMutex = new ServiceWorkingSync();
            _semaphore.WaitOne();
            _serviceWorkingMutex.Dispose();
            _serviceWorkingMutex = null;
        }
    }
}
