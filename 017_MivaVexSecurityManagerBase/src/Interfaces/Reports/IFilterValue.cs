/*
 * Non-generic filter selection whose values are read and set through generic methods, with
 * IsCorrectType<T> available to check a type beforehand.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    public interface IFilterValue
    {
        bool IsAllSelected { get; }
        T GetItemAt<T>(int index);
        IEnumerable<T> GetValues<T>();
        void SetSelectedValues<T>(IEnumerable<T> values);
        bool HasItemSelected { get; }
        bool IsCorrectType<T>();
        bool HasValidSelection { get; }
    }
}
