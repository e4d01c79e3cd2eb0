using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Base.Reports
{
    /// <summary>
    /// The values selected in one report filter. IsAllSelected tells that the user chose "all";
    /// the list then holds what "all" was expanded to.
    /// </summary>
    public class FilterValue<T> : List<T>, IFilterValue
    {
        public FilterValue()
        {
        }

        public FilterValue(IEnumerable<T> values) : base(values)
        {
        }

        /// <summary>
        /// A value holding the one given item.
        /// </summary>
        public FilterValue(T value) : base(new[] { value })
        {
        }

        /// <summary>
        /// An array of ids stands for a selection of exactly those ids.
        /// </summary>
        public static implicit operator FilterValue<T>(T[] values) => new FilterValue<T>(values);

        /// <summary>
        /// A new, empty value that stands for "everything".
        /// </summary>
        public static FilterValue<T> AllSelected => new FilterValue<T> { IsAllSelected = true };

        public bool IsAllSelected { get; set; }

        public bool HasItemSelected => Count > 0;

        /// <summary>
        /// Either "all" or at least one value.
        /// </summary>
        public bool HasValidSelection => IsAllSelected || HasItemSelected;

        /// <summary>
        /// Converts the selected ids: enums by name, primitives by ChangeType, anything else from
        /// JSON, falling back to ChangeType. A null list gives an empty value.
        /// </summary>
        public static FilterValue<T> CreateFilterValue(IEnumerable<string> selectedIds)
        {
            return new FilterValue<T>((selectedIds ?? Enumerable.Empty<string>()).Select(convert));
        }

        private static T convert(string value)
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value);
            }

            if (typeof(T).IsPrimitive)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(value);
            }
            catch (Exception)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        public TItem GetItemAt<TItem>(int index)
        {
            return (TItem)(object)this[index];
        }

        public IEnumerable<TItem> GetValues<TItem>()
        {
            return this.Cast<TItem>();
        }

        public void SetSelectedValues<TItem>(IEnumerable<TItem> values)
        {
            Clear();
            AddRange(values.Cast<T>());
        }

        public bool IsCorrectType<TItem>()
        {
            return typeof(TItem) == typeof(T);
        }
    }
}
