namespace MivaVex.SecurityManager.DataLayer
{
    /// <summary>
    /// Holder of data layer enums, imported with "using static" by the repositories; none of its
    /// members are called yet.
    /// </summary>
    public static class Enums
    {
    }
}
