/*
 * Name/value string pair from an audit entry's ExtendedProperties array.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    public class ExtendedProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
