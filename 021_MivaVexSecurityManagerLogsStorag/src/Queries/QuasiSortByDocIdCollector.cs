/*
 * Collects matching doc ids into a fixed-size ring buffer and counts every hit, using docBase to
 * turn per-segment ids into index-wide ones. GetDocs returns the buffered ids sorted from highest
 * to lowest.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Index;
using Lucene.Net.Search;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class QuasiSortByDocIdCollector : Collector
    {
        private readonly int[] _items;
        private readonly int _numHits;
        private bool _cancel;
        private int docBase;
        private ScoreDoc pqTop;
        private int position = -1;

        public QuasiSortByDocIdCollector(int numHits)
        {
            _numHits = numHits;
            _items = new int[numHits];
        }

        public int TotalHits { get; set; }

        /// <summary>
        /// Segment order does not matter, since the ids are only buffered and sorted later.
        /// </summary>
        public override bool AcceptsDocsOutOfOrder => true;

        public void Cancel()
        {
            _cancel = true;
        }

        public int[] GetDocs()
        {
            var count = Math.Min(_numHits, TotalHits);
            var ret = new int[count];
            for (var i = 0; i < count; i++)
                ret[i] = _items[i];
            Array.Sort(ret, new ReverseComparer());

            return ret;
        }

        public override void Collect(int doc)
        {
            TotalHits++;
            doc += docBase;
            // Once the buffer is full, the slot index wraps and overwrites the oldest entry. With
            // numHits 3, collecting 1, 2, 3, 4 stores [4,2,3], and GetDocs returns 4, 3, 2.
            _items[position = ++position % _numHits] = doc;
        }

        public override void SetNextReader(IndexReader reader, int docBase)
        {
            this.docBase = docBase;
        }

        public override void SetScorer(Scorer scorer)
        {
        }

        private class ReverseComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return y - x;
            }
        }
    }
}
