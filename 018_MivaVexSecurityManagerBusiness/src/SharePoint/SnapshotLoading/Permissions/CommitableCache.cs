/*
 * Buffers items of one kind and passes them in batches to the commit delegate given at
 * construction, committing when the buffer exceeds 1000 items and whenever FlushCollectedItems is
 * called, even with an empty buffer.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.CrawlerInterfaces;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    internal class CommitableCache<T> : ICommitableCache
    {
        private const int _maxItems = 1000;
        private readonly Action<List<T>> _commitFunction;
        private readonly List<T> _itemsToAdd = new List<T>();

        public CommitableCache(Action<List<T>> commitFunction)
        {
            _commitFunction = commitFunction;
        }

        public void AddItem(T item)
        {
            _itemsToAdd.Add(item);
            if (_itemsToAdd.Count > _maxItems)
            {
                FlushCollectedItems();
            }
        }

        public void AddItems(List<T> items)
        {
            // The limit is checked after the whole range is added, so 900 buffered plus 300 new
            // commits all 1200 at once.
            _itemsToAdd.AddRange(items);
            if (_itemsToAdd.Count > _maxItems)
            {
                FlushCollectedItems();
            }
        } 

        public void FlushCollectedItems()
        {
            // The delegate receives the live buffer, which is cleared right after it returns, so
            // it must finish with the items before returning.
            _commitFunction(_itemsToAdd);
            _itemsToAdd.Clear();
        }
    }
}
