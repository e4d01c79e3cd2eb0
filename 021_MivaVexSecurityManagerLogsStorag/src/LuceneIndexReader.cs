using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Audit;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// What the searchers read through: the index, and which of its fields are numbers and times,
    /// so queries on them parse as numeric ranges.
    /// </summary>
    internal class LuceneIndexReader
    {
        public LuceneIndexReader(MultiIndex index)
        {
            Index = index;
            NumericFields = fieldsOfType(IndexFieldTypeEnum.Numeric);
            DateTimeFields = fieldsOfType(IndexFieldTypeEnum.DateTime);
        }

        public MultiIndex Index { get; }

        public bool Initialized => Index != null;

        public IEnumerable<string> NumericFields { get; }

        public IEnumerable<string> DateTimeFields { get; }

        private List<string> fieldsOfType(IndexFieldTypeEnum type) =>
            Index?.IndexFieldDescriptors.Where(x => x.IndexFieldType == type).Select(x => x.Name).ToList() ?? new List<string>();
    }
}
