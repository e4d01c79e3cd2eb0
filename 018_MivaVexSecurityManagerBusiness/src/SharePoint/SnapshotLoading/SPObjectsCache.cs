/*
 * Provides an in-memory lookup of crawled SharePoint objects keyed by GUID together with object
 * type. SPObjectIdentity supplies the value equality and hash used as the dictionary key, and
 * SPObjectsCache builds a fresh identity for every add, find or remove. The same GUID under two
 * different types is stored as two separate entries.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public class SPObjectIdentity : IEquatable<SPObjectIdentity>
    {
        private readonly Guid _spID;
        private readonly SharePointObjectTypeEnum _spObjectType;

        public SPObjectIdentity(Guid spId, SharePointObjectTypeEnum spObjectType)
        {
            _spID = spId;
            _spObjectType = spObjectType;
        }

        public override bool Equals(object obj)
        {
            // GetHashCode is overridden below to match, so the dictionary hashes identities by value
            // and two separately built identities with the same GUID and type find each other.
            return obj is SPObjectIdentity && Equals((SPObjectIdentity) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the GUID hash and the type by multiply-by-397 and XOR; unchecked lets the
                // product wrap on overflow.
                return (_spID.GetHashCode() * 397) ^ _spObjectType.GetHashCode();
            }
        }

        public bool Equals(SPObjectIdentity other)
        {
            return _spID == other._spID && _spObjectType == other._spObjectType;
        }
    }

    public class SPObjectsCacheEntry
    {
        public Guid SPGuid { get; set; }
        public Guid ParentSPGuid { get; set; }
        public Guid FirstUniqueAncestorSPGuid { get; set; }
        public int SharePointObjectTypeID { get; set; }

        public SPObjectsCacheEntry(Guid spGuid, int sharePointObjectTypeID)
        {
            SPGuid = spGuid;
            SharePointObjectTypeID = sharePointObjectTypeID;
        }
    }

    public class SPObjectsCache
    {
        private Dictionary<SPObjectIdentity, SPObjectsCacheEntry> _cache =
            new Dictionary<SPObjectIdentity, SPObjectsCacheEntry>();

        public void AddObjectToCache(SPObjectsCacheEntry o)
        {
            // The stored int type ID is cast to the enum, so an entry added with type ID n is
            // found by FindObject only with the enum member whose value is n.
            var oID = new SPObjectIdentity(o.SPGuid, (SharePointObjectTypeEnum) o.SharePointObjectTypeID);

            // Adding an object with an existing GUID and type replaces the earlier entry.
            _cache[oID] = o;
        }

        public SPObjectsCacheEntry FindObject(Guid objectID, SharePointObjectTypeEnum type)
        {
            var oID = new SPObjectIdentity(objectID, type);
            if (_cache.ContainsKey(oID))
                return _cache[oID];
            return null;
        }

        public void RemoveFromCache(Guid objectID, SharePointObjectTypeEnum type)
        {
            var oID = new SPObjectIdentity(objectID, type);
            // Removing a key that is not present does nothing.
            _cache.Remove(oID);
        }

        public void Clear()
        {
            _cache.Clear();
        }
    }
}
