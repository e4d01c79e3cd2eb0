/*
 * Lets a Lucene document read load eagerly just five fixed fields, including UserId; the empty
 * second set means no field is loaded lazily.
 */
using System.Collections.Generic;
using Lucene.Net.Documents;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields.FieldSelectors
{
    internal class SPObjectAnalyticsFieldSelector : SetBasedFieldSelector
    {
        public SPObjectAnalyticsFieldSelector()
            : base(
                new HashSet<string>
                {
                    "OperationOriginal", "Operation", "ObjectId", "CreationTime", "UserId"
                },
                new HashSet<string>())
        {
        }
    }
}
