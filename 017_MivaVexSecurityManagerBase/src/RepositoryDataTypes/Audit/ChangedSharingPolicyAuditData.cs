/*
 * SharePoint audit record whose sharing policy changes are parsed lazily from the inherited
 * ModifiedProperties JSON text into name, new-value and old-value entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class ChangedSharingPolicyAuditData : SharePointBaseAuditData
    {
        /// <summary>
        /// Parses on the first read and caches the list. A JSON "null" yields null, which is not
        /// cached, so the next read parses again.
        /// </summary>
        public List<ModifiedJsonPropertyWithOldValue> ChangedSharingPolicyProperties
        {
            get
            {
                if (_modifiedProperties != null)
                {
                    return _modifiedProperties;
                }
                else
                {
                    _modifiedProperties = JsonConvert.DeserializeObject<List<ModifiedJsonPropertyWithOldValue>>(ModifiedProperties);
                    return _modifiedProperties;
                }
            }
        }

        private List<ModifiedJsonPropertyWithOldValue> _modifiedProperties;
    }
}
