namespace MivaVex.SecurityManager.Base.Utilities.Attributes.ObjectValidationAttributes
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class UtilitiesAttributesObjectValidationAttributesNamespace
    {
    }
}
