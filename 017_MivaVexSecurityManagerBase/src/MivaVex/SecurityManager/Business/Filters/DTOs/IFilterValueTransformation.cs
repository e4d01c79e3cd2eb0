/*
 * Filter value contract whose single Transform call takes no arguments and returns nothing.
 */
namespace MivaVex.SecurityManager.Business.Filters.DTOs
{
    public interface IFilterValueTransformation
    {        
        void Transform();
    }
}
