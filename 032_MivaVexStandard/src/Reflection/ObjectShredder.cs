using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace MivaVex.Standard.Reflection
{
    /// <summary>
    /// Copies a sequence of objects into a DataTable, one row an object and one column a public
    /// property (or only the named properties, in the order named). A sequence of simple values
    /// (numbers, strings, Guids, dates, enums) gives one column named "Value". Nullable and enum
    /// properties get columns of their underlying type, with DBNull for null.
    /// </summary>
    public class ObjectShredder<T>
    {
        /// <summary>
        /// A null table gives a new one named after T. The source is enumerated once. Existing
        /// columns are reused by name, whatever their type.
        /// </summary>
        public DataTable Shred(IEnumerable<T> source, DataTable table, LoadOption? options, IEnumerable<string> properties)
        {
            table = table ?? new DataTable(typeof(T).Name);
            Type type = typeof(T);

            if (isSimple(type))
            {
                DataColumn column = table.Columns.Contains("Value") ? table.Columns["Value"] : table.Columns.Add("Value", columnType(type));
                foreach (T item in source)
                {
                    DataRow row = table.NewRow();
                    row[column] = toCell(item);
                    table.Rows.Add(row);
                }
                return table;
            }

            // With no names given, this takes every readable public instance property except
            // indexers. An unknown name throws here, before any row is loaded.
            List<PropertyInfo> columns = properties == null
                ? type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList()
                : properties.Select(name => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                                            ?? throw new ArgumentException($"{type.Name} has no public property {name}.", nameof(properties))).ToList();

            foreach (PropertyInfo property in columns)
            {
                // LoadDataRow fills columns by position, not by name, so values line up only while
                // the table's leading columns are these properties in this order.
                if (!table.Columns.Contains(property.Name))
                {
                    table.Columns.Add(property.Name, columnType(property.PropertyType));
                }
            }

            // Notifications, index upkeep and constraint checks are suspended while loading;
            // EndLoadData checks constraints again and can throw.
            table.BeginLoadData();
            foreach (T item in source)
            {
                object[] values = columns.Select(p => toCell(p.GetValue(item))).ToArray();
                if (options.HasValue)
                {
                    table.LoadDataRow(values, options.Value);
                }
                else
                {
                    // Without a LoadOption, the row's changes are accepted at once.
                    table.LoadDataRow(values, true);
                }
            }
            table.EndLoadData();

            return table;
        }

        private static bool isSimple(Type type)
        {
            // A Nullable<T> is simple when T is, so a sequence of int? gives an int column named
            // "Value".
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(Guid) || underlying == typeof(DateTime) || underlying == typeof(DateTimeOffset) || underlying == typeof(TimeSpan);
        }

        private static Type columnType(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            // An enum column holds the enum's underlying integer type, so an enum based on byte
            // gives a byte column.
            return underlying.IsEnum ? Enum.GetUnderlyingType(underlying) : underlying;
        }

        private static object toCell(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // Enums become their underlying integer to match columnType, so an int-based enum
            // member with value 2 is stored as 2.
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }
    }
}
