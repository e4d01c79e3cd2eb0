/*
 * The CopyToTable extension turns a sequence into a DataTable. For objects, the column names
 * passed in pick both which properties become columns and their order. For plain values, a single
 * column named Value holds each element.
 */
using System;
using System.Data;
using System.Linq;
using MivaVex.Standard.Reflection;
using Xunit;

namespace Security.Tests.Standard
{
    public class DataSetLinqOperatorsTests
    {
        private enum Kind { A = 3 }

        private class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int? Size { get; set; }
            public Kind Kind { get; set; }
        }

        [Fact]
        public void CopyToTable_NamedColumnsInOrder_NullsAsDBNull_EnumsAsNumbers()
        {
            DataTable table = new[] { new Row { Id = 1, Name = "a", Size = null, Kind = Kind.A } }
                .CopyToTable(new[] { "Kind", "Size", "Id" });

            // Name is left out, and the columns follow the requested order rather than the
            // declaration order of Row.
            Assert.Equal(new[] { "Kind", "Size", "Id" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Kind.A is stored as its number 3, and the null Size as DBNull.Value, which is how
            // DataTable holds a missing value.
            Assert.Equal(new object[] { 3, DBNull.Value, 1 }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void CopyToTable_OfSimpleValues_GivesOneValueColumn()
        {
            DataTable table = new[] { 4, 5 }.CopyToTable();

            Assert.Equal("Value", table.Columns.Cast<DataColumn>().Single().ColumnName);
            Assert.Equal(new object[] { 4, 5 }, table.Rows.Cast<DataRow>().Select(r => r[0]));
        }
    }
}
