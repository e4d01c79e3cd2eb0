/*
 * Builds a Lucene field selector that loads eagerly every field named by a public property of T,
 * by a caller-supplied detail parameter or by a fixed extra list; the empty second set means
 * nothing loads lazily.
 */
using System.Collections.Generic;
using Lucene.Net.Documents;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using System.Linq;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields.FieldSelectors
{
    internal class AuditGeneralFieldSelector<T> : SetBasedFieldSelector
        where T : AuditData
    {
        private static readonly HashSet<string> _otherValues = new HashSet<string>
        {
            "RecordType", "RecordTypeOriginal", "AddOnName", "ChannelName", "TeamName", "ObjectId", "Name", "SourceFileName", "GroupDisplayName", "AzureActiveDirectoryEventType", "UserType"
        };

        /// <summary>
        /// Names found in more than one source appear once, since both Union and the HashSet drop
        /// duplicates.
        /// </summary>
        public AuditGeneralFieldSelector(HashSet<string> detailsParameters)
            : base(
                  new HashSet<string>(
                        typeof(T).GetProperties()
                        .Select(x => x.Name)
                        .Union(detailsParameters)
                        .Union(_otherValues)),
                  new HashSet<string>())
        {
        }
    }
}
