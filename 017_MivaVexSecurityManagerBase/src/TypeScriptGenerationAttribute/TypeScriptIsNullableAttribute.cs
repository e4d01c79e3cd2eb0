/*
 * Adds nothing to CanBeNullAttribute and differs from it only by its type name.
 */
namespace MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute
{
    public class TypeScriptIsNullableAttribute : CanBeNullAttribute
    {
    }
}
