/*
 * Holds a visit count keyed by tenant, site, calendar day and user name; equality and hashing use
 * only those key fields, so entries can group in hash-based collections.
 */
using System;

namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    public class SiteVisitEntry
    {
        public int TenantID { get; set; }
        public Guid SiteGuid { get; set; }
        
        /// <summary>
        /// Joins the year, month and day digits of Date into one integer, so any time of day maps
        /// to the same value.
        /// </summary>
        public int DateID => int.Parse(Date.ToString("yyyyMMdd"));
        public DateTime Date { get; set; }
        public string UserName { get; set; }
        public int Visits { get; set; }

        protected bool Equals(SiteVisitEntry other)
        {
            // Visits is not compared, and Date counts only through DateID.
            return TenantID == other.TenantID && SiteGuid.Equals(other.SiteGuid) && DateID == other.DateID && string.Equals(UserName, other.UserName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SiteVisitEntry) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares; unchecked lets the multiplications by 397
            // wrap instead of throwing, and a null UserName adds 0.
            unchecked
            {
                var hashCode = TenantID;
                hashCode = (hashCode * 397) ^ SiteGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ DateID;
                hashCode = (hashCode * 397) ^ (UserName != null ? UserName.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
