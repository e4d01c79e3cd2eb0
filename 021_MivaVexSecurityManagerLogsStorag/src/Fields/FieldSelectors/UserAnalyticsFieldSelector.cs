/*
 * Same as the user-object selector but without UserId: four fixed fields load eagerly, none
 * lazily, and the others are skipped.
 */
using System.Collections.Generic;
using Lucene.Net.Documents;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields.FieldSelectors
{
    internal class UserAnalyticsFieldSelector : SetBasedFieldSelector
    {
        public UserAnalyticsFieldSelector()
            : base(
                new HashSet<string>
                {
                    "OperationOriginal", "Operation", "ObjectId", "CreationTime"
                },
                new HashSet<string>())
        {
        }
    }
}
