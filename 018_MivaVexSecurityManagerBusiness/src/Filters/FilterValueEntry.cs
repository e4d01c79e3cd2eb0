/*
 * Pairs an id with a display value; FilterEnumBase fills it with an enum name and description.
 */
namespace MivaVex.SecurityManager.Business.Filters
{
    public class FilterValueEntry
    {
        public object Id { get; set; }

        public object Value { get; set; }
    }
}
