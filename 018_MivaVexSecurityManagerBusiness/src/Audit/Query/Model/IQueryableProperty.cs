/*
 * Base for query property types, holding two flags that stay false unless set.
 */
namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class IQueryableProperty
    {
        public bool WildcardEnabled { get; set; } = false;

        public bool NotOperator { get; set; } = false;
    }
}
