/*
 * One result row holds the index doc id and its stored field values, keyed by field name.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class LuceneSearchResultRow : IIndexSearchResultRow
    {
        #region Constructors

        public LuceneSearchResultRow()
        {
            // Keys are case-insensitive, so a lookup of "creationtime" finds "CreationTime", and a
            // name that differs only by case overwrites the earlier entry.
            Fields = new Dictionary<string, IIndexSearchResultField>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region IIndexSearchResult Members

        public int RowID { get; set; }
        public Dictionary<string, IIndexSearchResultField> Fields { get; set; }

        #endregion

        public override string ToString() => $"{nameof(RowID)}: {RowID}";
    }
}
