using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// A filter hash that no stored filter settings have.
    /// </summary>
    public class FilterHashNotFoundException : Exception
    {
    }
}
