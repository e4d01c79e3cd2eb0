/*
 * Marker attribute with no members; only its presence on a target carries meaning.
 */
using System;

namespace MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute
{
    public class TypeScriptAttribute : Attribute
    {
    }
}
