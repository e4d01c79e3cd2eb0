/*
 * Describes which part of a SharePoint tenant a crawl covers. TargetingMode chooses between
 * integer database IDs and live SharePoint Guid IDs, and TargetingScope chooses which level's ID
 * list must be filled. IsValidTarget checks that the list for the chosen scope is non-empty.
 * IsObjectTargeted decides whether one Guid object falls inside the live target. Equality and
 * hashing look only at the scope and at the ID holder of the active mode.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.SPO.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Only TargetingMode and TargetingScope carry DataMember, so a data contract serializer writes
    /// just those two properties.
    /// </summary>
    [DataContract]
    public class CrawlerTarget : IEquatable<CrawlerTarget>
    {
        [DataMember]
        public TargetingModeEnum TargetingMode { get; set; }
        [DataMember]
        public TargetingScopeEnum TargetingScope { get; set; }
        /// <summary>
        /// Created once in the constructor and exposed without a setter, so callers change the ID
        /// lists inside the holder rather than replacing it.
        /// </summary>
        private readonly TargetByDatabaseIDs _databaseIDs;
        public TargetByDatabaseIDs DatabaseIDs
        {
            get { return _databaseIDs; }
        }

        private readonly TargetBySharePointIDs _sharepointIDs;
        public TargetBySharePointIDs SharepointIDs
        {
            get { return _sharepointIDs; }
        }
        public Filters.Enums.SiteCollectionTypeEnum SelectedSiteCollectionTypes { get; set; }

        /// <summary>
        /// With these defaults (tenant scope, database mode, empty holders), IsValidTarget returns
        /// false until at least one database tenant ID is added.
        /// </summary>
        public CrawlerTarget()
        {
            TargetingScope = TargetingScopeEnum.Tenant;
            TargetingMode = TargetingModeEnum.TargetByDatabase;
            _databaseIDs = new TargetByDatabaseIDs();
            _sharepointIDs = new TargetBySharePointIDs();
            SelectedSiteCollectionTypes = Filters.Enums.SiteCollectionTypeEnum.All;
        }

        public virtual bool IsValidTarget()
        {
            if (TargetingMode == TargetingModeEnum.LiveTargeting)
            {
                // The sets are only used for their Count, which is zero exactly when the source
                // list is empty, so duplicate IDs do not change the result.
                HashSet<Guid> sharepointTenantIdsSet = new HashSet<Guid>(SharepointIDs.TenantIDs);
                HashSet<object> sharepointSiteCollectionIdsSet = new HashSet<object>(SharepointIDs.SiteCollectionIDs);
                HashSet<Guid> sharepointSiteIDsSet = new HashSet<Guid>(SharepointIDs.SiteIDs);
                HashSet<Guid> sharepointListIDsSet = new HashSet<Guid>(SharepointIDs.ListIDs);

                // Each scope checks only its own list. For example, Site scope with tenant IDs but
                // no site IDs returns false. A scope value matching none of the four checks falls
                // through to true.
                if (TargetingScope == TargetingScopeEnum.Tenant)
                {
                    if (sharepointTenantIdsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.SiteCollection)
                {
                    if (sharepointSiteCollectionIdsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.Site)
                {
                    if (sharepointSiteIDsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.List)
                {
                    if (sharepointListIDsSet.Count == 0)
                        return false;
                }

                return true;
            }
            else
            {
                HashSet<int> tenantIdsSet = new HashSet<int>(DatabaseIDs.TenantIDs);
                HashSet<object> siteCollectionIdsSet = new HashSet<object>(DatabaseIDs.SiteCollectionIDs);
                HashSet<int> siteIDsSet = new HashSet<int>(DatabaseIDs.SiteIDs);
                HashSet<int> listIDsSet = new HashSet<int>(DatabaseIDs.ListIDs);

                if (TargetingScope == TargetingScopeEnum.Tenant)
                {
                    if (tenantIdsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.SiteCollection)
                {
                    if (siteCollectionIdsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.Site)
                {
                    if (siteIDsSet.Count == 0)
                        return false;
                }
                if (TargetingScope == TargetingScopeEnum.List)
                {
                    if (listIDsSet.Count == 0)
                        return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Reads SharepointIDs whatever the TargetingMode. A tenant must be listed explicitly. A
        /// Site passes under Tenant scope or when listed in SiteCollectionIDs. A Web also passes
        /// under SiteCollection scope or when listed in SiteIDs. Every other object type returns
        /// false.
        /// </summary>
        public bool IsObjectTargeted(Guid objectId, SharePointObjectTypeEnum objectType)
        {
            switch (objectType)
            {
                case SharePointObjectTypeEnum.Tenant:
                    return SharepointIDs.TenantIDs.Contains(objectId);
                case SharePointObjectTypeEnum.Site:
                    return (TargetingScope == TargetingScopeEnum.Tenant)
                        || SharepointIDs.SiteCollectionIDs.Contains(objectId);
                case SharePointObjectTypeEnum.Web:
                    return (TargetingScope == TargetingScopeEnum.Tenant)
                        || (TargetingScope == TargetingScopeEnum.SiteCollection)
                        || SharepointIDs.SiteIDs.Contains(objectId);
                default:
                    return false;
            }
        }



        /// <summary>
        /// Compares the scope, then only the ID holder of this instance's mode. The other target's
        /// mode and SelectedSiteCollectionTypes are not compared. A mode other than the two handled
        /// throws.
        /// </summary>
        public bool Equals(CrawlerTarget other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (TargetingScope != other.TargetingScope)
                return false;
            switch (TargetingMode)
            {
                case TargetingModeEnum.TargetByDatabase:
                    return DatabaseIDs.Equals(other.DatabaseIDs);
                case TargetingModeEnum.LiveTargeting:
                    return SharepointIDs.Equals(other.SharepointIDs);
                default:
                    throw new InvalidOperationException();
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((CrawlerTarget)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply wrap on overflow instead of throwing. With scope value s
            // and holder hash h, the result is (s * 397) ^ h, built from the same fields Equals
            // compares.
            unchecked
            {
                var hashCode = (int)TargetingScope;
                hashCode = (hashCode * 397) ^ (TargetingMode == TargetingModeEnum.LiveTargeting
                    ? SharepointIDs.GetHashCode()
                    : DatabaseIDs.GetHashCode());
                return hashCode;
            }
        }

        public static bool operator ==(CrawlerTarget left, CrawlerTarget right)
        {
            // The static object.Equals returns true for two nulls and false for one null before
            // calling the virtual Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(CrawlerTarget left, CrawlerTarget right)
        {
            return !Equals(left, right);
        }
    }
}
