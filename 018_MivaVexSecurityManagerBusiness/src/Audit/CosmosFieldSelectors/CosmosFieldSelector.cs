using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Audit;

namespace MivaVex.SecurityManager.Business.Audit.CosmosFieldSelectors
{
    /// <summary>
    /// Selects only the named fields of each audit document. Documents store their fields under
    /// camel-case names (the repository gives them back with the first letter upper-cased); each
    /// field is read by its quoted name, so a name that is also a query keyword still works, and a
    /// field a document lacks is left out of its row.
    /// </summary>
    public class CosmosFieldSelector : IFieldSelector
    {
        private readonly IEnumerable<string> _fieldNames;

        public CosmosFieldSelector(IEnumerable<string> fieldNames)
        {
            _fieldNames = fieldNames;
        }

        public string GenerateSelectCommand()
        {
            var fields = _fieldNames
                .Where(name => !string.IsNullOrEmpty(name))
                .Select(name => char.ToLowerInvariant(name[0]) + name.Substring(1))
                .Distinct()
                .Select(name => $"\"{name}\": c[\"{name}\"]");

            return $"SELECT VALUE {{{string.Join(", ", fields)}}} FROM c ";
        }
    }
}
