// Stand-in for the Countly .NET SDK's CountlyBase (the README names it). Countly is an analytics
// server these machines lack: the client records the sessions, events and exceptions it is given
// and keeps them; nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;
using CountlySDK.Entities;

namespace CountlySDK.CountlyCommon
{
    public abstract class CountlyBase
    {
        private static readonly object _lock = new object();
        private static readonly List<CountlyEvent> _events = new List<CountlyEvent>();
        private static readonly List<string> _exceptions = new List<string>();
        private static CountlyConfig _config;

        public static CountlyUserDetails UserDetails { get; } = new CountlyUserDetails();

        /// <summary>The events recorded while a session was open, oldest first.</summary>
        public static IReadOnlyList<CountlyEvent> Events
        {
            get { lock (_lock) { return _events.ToArray(); } }
        }

        /// <summary>The exceptions recorded while a session was open, as error and stack trace.</summary>
        public static IReadOnlyList<string> Exceptions
        {
            get { lock (_lock) { return _exceptions.ToArray(); } }
        }

        public static bool IsSessionActive { get; private set; }

        public static bool IsInitialized()
        {
            return _config != null;
        }

        public Task Init(CountlyConfig config)
        {
            _config = config;
            return Task.CompletedTask;
        }

        public Task SessionBegin()
        {
            IsSessionActive = IsInitialized();
            return Task.CompletedTask;
        }

        public Task SessionEnd()
        {
            IsSessionActive = false;
            return Task.CompletedTask;
        }

        /// <summary>Records the event; false when no session is open.</summary>
        public static Task<bool> RecordEvent(string Key, int Count, double? Sum, Segmentation segmentation)
        {
            lock (_lock)
            {
                if (!IsSessionActive)
                {
                    return Task.FromResult(false);
                }
                _events.Add(new CountlyEvent(Key, Count, Sum, segmentation));
                return Task.FromResult(true);
            }
        }

        /// <summary>Records the exception; false when no session is open.</summary>
        public static Task<bool> RecordException(string error, string stackTrace = null)
        {
            lock (_lock)
            {
                if (!IsSessionActive)
                {
                    return Task.FromResult(false);
                }
                _exceptions.Add(stackTrace == null ? error : error + "\n" + stackTrace);
                return Task.FromResult(true);
            }
        }
    }
}
