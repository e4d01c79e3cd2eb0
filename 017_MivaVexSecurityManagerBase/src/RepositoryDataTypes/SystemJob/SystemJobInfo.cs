/*
 * Describes a scheduled system job and bases its identity on Identifier alone. Identifier falls
 * back to Name when unset, so equality, hashing and the == operators all need one of the two set.
 * With neither set, comparing two distinct instances or hashing one throws
 * InvalidOperationException.
 */
using System;
using System.Diagnostics;
using MivaVex.Standard.Scheduling;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob
{
    [DebuggerDisplay("{Identifier} schedule: {Schedule}, start at {Schedule.StartTime}")]
    public class SystemJobInfo : IEquatable<SystemJobInfo>, IBasicSystemJobInfo
    {
        private object _identifier;

        /// <summary>
        /// New jobs start enabled and marked as simple single-server jobs.
        /// </summary>
        public SystemJobInfo()
        {
            Enabled = true;
            IsSimpleSingleServerJob = true;
        }

        public object Identifier
        {
            get
            {
                // Example: with no identifier set and Name "Cleanup", Identifier returns
                // "Cleanup", so this job equals another job whose Identifier is the string
                // "Cleanup".
                if (_identifier == null)
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        throw new InvalidOperationException("Both identifier and Name cannot be empty");
                    }
                    //return the name instead
                    return Name;
                }
                return _identifier;
            }
            set => _identifier = value;
        }

        public string Name { get; set; }
        public Schedule Schedule { get; set; }
        public DateTime LastExecuted { get; set; }
        public bool IsSimpleSingleServerJob { get; set; }
        public bool IsPersisted { get; set; }
        public Func<IJob> JobFactory { get; set; }
        public bool Enabled { get; set; }
        public bool ForceStart { get; set; }
        public bool LogLifecycleEventsEnabled { get; set; }


        public bool Equals(SystemJobInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Static object.Equals lets identifiers compare by their own Equals, so two boxed ints
            // of 5 match.
            return Equals(Identifier, other.Identifier);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a subclass instance never equals a base instance
            // with the same identifier.
            if (obj.GetType() != GetType()) return false;
            return Equals((SystemJobInfo) obj);
        }

        /// <summary>
        /// The hash follows Identifier, so changing Identifier or Name while the job is a
        /// dictionary key or set member leaves it filed under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Identifier != null ? Identifier.GetHashCode() : 0;
        }

        public static bool operator ==(SystemJobInfo left, SystemJobInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SystemJobInfo left, SystemJobInfo right)
        {
            return !Equals(left, right);
        }
    }
}
