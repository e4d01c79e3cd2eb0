/*
 * Returns an IFieldSelector chosen by a FieldSelectorTypeEnum value.
 */
using MivaVex.SecurityManager.Base.Enums.Audit;

namespace MivaVex.SecurityManager.Base.Interfaces.Audit
{
    public interface IFieldSelectorFactory
    {
        IFieldSelector CreateFieldSelector(FieldSelectorTypeEnum fieldSelectorType);
    }
}
