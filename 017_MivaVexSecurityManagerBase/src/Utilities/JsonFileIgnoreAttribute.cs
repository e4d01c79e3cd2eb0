/*
 * Marker attribute with no members; JsonFileContractResolver skips serializing any member carrying
 * it.
 */
using System;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class JsonFileIgnoreAttribute : Attribute
    {
    }
}
