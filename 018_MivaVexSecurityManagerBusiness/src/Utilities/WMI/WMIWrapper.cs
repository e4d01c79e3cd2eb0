/*
 * Runs one WMI query, or one subclass enumeration, against a host and holds the returned objects
 * until disposal. The work runs on a separate thread and is abandoned after a timeout. The
 * connected ManagementScope is shared through ManagementScopeManager, keyed by scope path. Any
 * failure or timeout evicts that cached scope so the next wrapper reconnects. Each instance is
 * meant for a single Get or GetSubClasses call, and Dispose releases the objects it returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;

namespace MivaVex.SecurityManager.Business.Utilities.WMI
{
    public class WMIWrapper : IDisposable
    {
        private readonly List<ManagementBaseObject> _managementObjects;
        protected readonly string _fqdn;
        private readonly string _query;
        private readonly string _scopePath;

        private int _wmiTimeout
        {
            // With the default 60 seconds, this gives 60 * 1000 = 60000 ms for Thread.Join. The
            // same seconds value also sets the connection timeout.
            get { return _timeoutSeconds * 1000; }
        }

        private int _timeoutSeconds = 60;

        /// <summary>
        /// EnumerateDeep makes GetSubclasses return every descendant class, not just direct
        /// children. UseAmendedQualifiers includes amended qualifiers. One static instance is
        /// shared by all wrappers.
        /// </summary>
        public static readonly EnumerationOptions EnumerationOptions = new EnumerationOptions() { EnumerateDeep = true, UseAmendedQualifiers = true };

        public WMIWrapper(string fqdn, string query, string scopePath = null)
        {
            _managementObjects = new List<ManagementBaseObject>();
            _query = query;
            _fqdn = fqdn;
            // The default path lowercases the host, so "Server1" gives \\server1\root\cimv2. This
            // keeps the case-sensitive cache key the same for differently cased names. A null fqdn
            // throws here when no scopePath is given.
            _scopePath = scopePath ?? $"\\\\{_fqdn.ToLower()}\\root\\cimv2";
        }

        private ManagementScope getScope()
        {
            // A cached scope is returned as is, without reconnecting.
            ManagementScope scope = ManagementScopeManager.Get(_scopePath);

            if (scope != null)
            {
                return scope;
            }

            try
            {
                scope = new ManagementScope(this._scopePath, new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Timeout = new TimeSpan(0, 0, _timeoutSeconds),
                    Authentication = AuthenticationLevel.PacketPrivacy
                });
                // The scope is connected before it is cached, so a failed connection is never
                // stored.
                scope.Connect();

                ManagementScopeManager.Add(_scopePath, scope);

                return scope;
            }
            catch (Exception)
            {
                // Drops any entry for this path, including one another thread may have added,
                // before the exception propagates.
                ManagementScopeManager.Remove(_scopePath);
                throw;
            }
        }

        public List<ManagementBaseObject> Get()
        {
            // The guard tests only whether objects were collected, so an earlier call that
            // returned no objects does not block a second call.
            if (_managementObjects.Any())
            {
                throw new Exception("Get() can only be invoked once.");
            }
            else if (string.IsNullOrEmpty(_query))
            {
                throw new Exception("Query not defined.");
            }

            Exception exception = null;
            // The query runs on its own thread so the wait can be capped. Errors are captured in
            // the closure and rethrown on the calling thread.
            Thread thread = new Thread(() =>
            {
                try
                {
                    ManagementScope scope = getScope();
                    ObjectQuery objectQuery = new ObjectQuery(_query);

                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, objectQuery))
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        _managementObjects.AddRange(collection.Cast<ManagementBaseObject>().ToList());
                    }
                }
                catch (ThreadAbortException)
                {
                    // Catching the abort keeps it from being stored as the error; the runtime
                    // raises it again at the end of this catch block.
                    return;
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
            });

            thread.Start();

            // Join returns false when the thread is still running after _wmiTimeout milliseconds;
            // the timeout error then replaces any captured one.
            if (!thread.Join(_wmiTimeout))
            {
                thread.Abort();
                exception = new Exception("WMI timeout on server " + _fqdn);
            }

            // Any failure, whether connection, query or timeout, evicts the cached scope before
            // throwing.
            if (exception != null)
            {
                ManagementScopeManager.Remove(this._scopePath);
                throw exception;
            }

            // Returns the wrapper's own list; its objects are disposed by Dispose, so they must
            // not be used after that.
            return _managementObjects;
        }

        /// <summary>
        /// Lists the subclasses of the class at path. With excludeCostly, names ending in "_costly"
        /// are skipped in any letter case, so "Foo_Costly" is left out.
        /// </summary>
        public List<ManagementBaseObject> GetSubClasses(ManagementPath path, bool excludeCostly = true)
        {
            if (_managementObjects.Any())
            {
                throw new Exception("GetSubClasses() can only be invoked once.");
            }

            Exception exception = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    ManagementScope scope = getScope();

                    using (var managementClass = new ManagementClass(scope, path, new ObjectGetOptions()))
                    {
                        // The Where filter is deferred but is enumerated by AddRange while the
                        // ManagementClass is still open.
                        _managementObjects.AddRange(managementClass.GetSubclasses(WMIWrapper.EnumerationOptions)
                            .Cast<ManagementBaseObject>()
                            .Where(child => !excludeCostly || !child.ClassPath.ClassName.ToLower().EndsWith("_costly"))
                        );
                    }
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
            });

            thread.Start();

            if (!thread.Join(_wmiTimeout))
            {
                thread.Abort();
                exception = new Exception("WMI timeout on server " + _fqdn);
            }

            if (exception != null)
            {
                ManagementScopeManager.Remove(this._scopePath);
                throw exception;
            }

            return _managementObjects;
        }

        public void Dispose()
        {
            // Disposes every object collected by Get or GetSubClasses; the list itself is not
            // cleared.
            foreach (ManagementBaseObject obj in this._managementObjects)
            {
                DisposeManagementBaseObject(obj);
            }
        }

        public static void DisposeManagementBaseObject(ManagementBaseObject mbo)
        {
            // Reads the private _wbemObject field of ManagementBaseObject by reflection to dispose
            // the underlying object before the wrapper itself. If GetField finds no such field,
            // only mbo.Dispose runs.
            FieldInfo wbemField = typeof(ManagementBaseObject).GetField("_wbemObject", BindingFlags.Instance | BindingFlags.NonPublic);

            if (wbemField != null)
            {
                IDisposable wbemObj = (IDisposable)wbemField.GetValue(mbo);

                wbemObj.Dispose();
            }

            mbo.Dispose();
        }
    }
}
