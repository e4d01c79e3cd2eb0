using System;
using System.Collections.Generic;
using System.Globalization;
using Lucene.Net.Documents;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.LogsStorage.Fields;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// Turns log entries into documents of the partitioned index. Numbers and times are indexed as
    /// longs (times as yyyyMMddHHmmss, UTC), text through the field's analyzer; the indexed text
    /// values are also joined into DocumentCompositeField, which unqualified query terms search.
    /// </summary>
    internal class LuceneIndexWriter : IIndexWriter
    {
        private readonly MultiIndex _index;

        public LuceneIndexWriter(MultiIndex index)
        {
            _index = index;
        }

        /// <summary>
        /// The entry goes to the partition of its CreationTime field, which it must have.
        /// </summary>
        public void AddLogEntry(IEnumerable<IIndexField> fields)
        {
            var document = new Document();
            var compositeValues = new List<string>();
            DateTime? creationTime = null;
            foreach (var field in fields)
            {
                var indexed = field.IndexFieldBehaviour != IndexFieldBehaviourEnum.DontIndex;
                if (!indexed && !field.IsStored)
                    continue;
                var store = field.IsStored ? Field.Store.YES : Field.Store.NO;
                if (field.IndexFieldType == IndexFieldTypeEnum.String)
                {
                    document.Add(new Field(field.Name, field.Value, store, indexed ? Field.Index.ANALYZED : Field.Index.NO));
                    if (indexed)
                        compositeValues.Add(field.Value);
                    continue;
                }

                long value;
                if (field.IndexFieldType == IndexFieldTypeEnum.DateTime)
                {
                    var time = DateTime.Parse(field.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                    if (field.Name == "CreationTime")
                        creationTime = time;
                    value = LuceneTimeHelper.GetDateTimeLong(time);
                }
                else
                    value = long.Parse(field.Value, CultureInfo.InvariantCulture);
                document.Add(new NumericField(field.Name, store, indexed).SetLongValue(value));
            }

            if (creationTime == null)
                throw new ArgumentException("A log entry needs a CreationTime field.", nameof(fields));
            document.Add(new Field("DocumentCompositeField", string.Join(" ", compositeValues), Field.Store.NO, Field.Index.ANALYZED));
            _index.AddLoggedEvent(creationTime.Value, document);
        }

        /// <summary>
        /// Commits every open partition, then lets maintenance reopen the readers (so searches see
        /// the new entries), close the writers of finished days and drop days past retention.
        /// </summary>
        public void Commit()
        {
            _index.Commit();
            _index.DoStructureMaintenance(DateTime.UtcNow);
        }

        public IndexStats GetIndexStats() => _index.GetIndexStats();
    }
}
