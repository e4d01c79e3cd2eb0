/*
 * Checks that SPObjectsCache finds an entry only by the pair of guid and object type, so the same
 * guid asked for as a List returns null.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading;
using Xunit;

namespace Security.Tests.Business
{
    public class SPObjectsCacheTests
    {
        [Fact]
        public void An_added_object_is_found_by_its_guid_and_type()
        {
            var cache = new SPObjectsCache();
            var webId = Guid.NewGuid();
            // The entry stores the type as the enum's int value.
            var web = new SPObjectsCacheEntry(webId, (int)SharePointObjectTypeEnum.Web);

            cache.AddObjectToCache(web);

            Assert.Same(web, cache.FindObject(webId, SharePointObjectTypeEnum.Web));
            Assert.Null(cache.FindObject(webId, SharePointObjectTypeEnum.List));
        }
    }
}
