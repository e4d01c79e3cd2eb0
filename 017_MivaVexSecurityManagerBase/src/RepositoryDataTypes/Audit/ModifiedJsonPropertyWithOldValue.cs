/*
 * Name with its new value, plus a subclass that adds the old value; these are the elements
 * produced when ModifiedProperties JSON is parsed into lists.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class ModifiedJsonProperty
    {
        public string Name { get; set; }
        public string NewValue { get; set; }
    }

    public class ModifiedJsonPropertyWithOldValue : ModifiedJsonProperty
    {
        public string OldValue { get; set; }
    }
}
