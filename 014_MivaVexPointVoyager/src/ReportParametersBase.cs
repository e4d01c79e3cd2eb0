using System;

namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// The date range every report request carries. Two parameter objects are equal when they are
    /// of the same type and all their values match, so that identical requests can share one
    /// running report.
    /// </summary>
    public abstract class ReportParametersBase : IEquatable<ReportParametersBase>
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public bool Equals(ReportParametersBase other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return other.GetType() == GetType() && StartDate == other.StartDate && EndDate == other.EndDate && valuesEqual(other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ReportParametersBase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (StartDate.GetHashCode() * 397) ^ EndDate.GetHashCode();
            }
        }

        /// <summary>
        /// Compares the values a derived type adds; other is always of the same type.
        /// </summary>
        protected virtual bool valuesEqual(ReportParametersBase other)
        {
            return true;
        }
    }
}
