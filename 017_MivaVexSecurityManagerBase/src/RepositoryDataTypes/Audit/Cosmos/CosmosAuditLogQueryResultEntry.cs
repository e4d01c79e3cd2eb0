using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    /// <summary>
    /// Dynamic query row; keys match without regard to case, and missing keys read as null.
    /// </summary>
    public class CosmosAuditLogQueryResultEntry
    {
        /// <summary>
        /// Gets an application property value for the specified property. 
        /// </summary>
        /// <param name="key">The name of the application property to get.</param>
        /// <returns>The value of the application property.</returns>
        public object this[string key]
        {
            get
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return null;
                }

                return value;
            } 
            set => _values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        /// <summary>
        /// Returns the struct enumerator so that foreach can iterate the row directly.
        /// </summary>
        public Dictionary<string, object>.Enumerator GetEnumerator()
        {
            return _values.GetEnumerator();
        }


        private Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
    }
}
