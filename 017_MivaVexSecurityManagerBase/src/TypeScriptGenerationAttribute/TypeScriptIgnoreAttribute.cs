/*
 * Attribute with one flag, ShouldSerialize, which stays false unless the bool constructor sets it.
 */
using System;

namespace MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute
{
    public class TypeScriptIgnoreAttribute : Attribute
    {
        public bool ShouldSerialize { get; set; }

        public TypeScriptIgnoreAttribute()
        {
            ShouldSerialize = false;
        }

        public TypeScriptIgnoreAttribute(bool shouldSerialize)
        {
            ShouldSerialize = shouldSerialize;
        }
    }
}
