/*
 * Wraps a DbDataReader so that DateTime values handed out through GetDateTime, GetValue, GetValues
 * or the indexers are marked with Kind Utc. All other members pass straight to the wrapped reader,
 * which this wrapper also disposes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace MivaVex.SecurityManager.DataLayer.EF
{
    /// <summary>
    /// Passes every call on to the wrapped reader, except that dates come back marked as UTC (the
    /// database stores UTC), as Dapper's mappers in DapperUtils do.
    /// </summary>
    class CustomDbDataReader : DbDataReader
    {
        /// <summary>
        /// Owned by this wrapper, so disposing the wrapper disposes it.
        /// </summary>
        private readonly DbDataReader _reader;

        public CustomDbDataReader(DbDataReader reader)
        {
            _reader = reader;
        }

        public override DateTime GetDateTime(int ordinal)
        {
            // SpecifyKind only relabels: a value read as 10:30 with Kind Unspecified comes back as
            // 10:30 with Kind Utc, with no shift of hours.
            return DateTime.SpecifyKind(_reader.GetDateTime(ordinal), DateTimeKind.Utc);
        }

        public override object GetValue(int ordinal)
        {
            var value = _reader.GetValue(ordinal);
            // Values of any other type, DBNull included, pass through unchanged.
            return value is DateTime date ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : value;
        }

        public override int GetValues(object[] values)
        {
            // Only the first count entries were filled by the wrapped reader, so the loop stops
            // there and leaves the rest of a longer array untouched.
            int count = _reader.GetValues(values);
            for (int i = 0; i < count; i++)
            {
                if (values[i] is DateTime date)
                    values[i] = DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }
            return count;
        }

        public override bool GetBoolean(int ordinal) => _reader.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _reader.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _reader.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _reader.GetDataTypeName(ordinal);
        public override decimal GetDecimal(int ordinal) => _reader.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _reader.GetDouble(ordinal);
        public override Type GetFieldType(int ordinal) => _reader.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => _reader.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _reader.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _reader.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _reader.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _reader.GetInt64(ordinal);
        public override string GetName(int ordinal) => _reader.GetName(ordinal);
        public override int GetOrdinal(string name) => _reader.GetOrdinal(name);
        public override string GetString(int ordinal) => _reader.GetString(ordinal);
        public override bool IsDBNull(int ordinal) => _reader.IsDBNull(ordinal);
        public override int FieldCount => _reader.FieldCount;
        /// <summary>
        /// Both indexers go through GetValue rather than the wrapped reader's indexer, so they too
        /// get the Utc kind; the name indexer resolves the ordinal first.
        /// </summary>
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int RecordsAffected => _reader.RecordsAffected;
        public override bool HasRows => _reader.HasRows;
        public override bool IsClosed => _reader.IsClosed;
        public override bool NextResult() => _reader.NextResult();
        public override bool Read() => _reader.Read();
        public override int Depth => _reader.Depth;
        /// <summary>
        /// Built on this wrapper rather than the wrapped reader, so enumeration reads values
        /// through the overrides above.
        /// </summary>
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override DataTable GetSchemaTable() => _reader.GetSchemaTable();
        public override void Close() => _reader.Close();

        protected override void Dispose(bool disposing)
        {
            // The wrapped reader is disposed only on an explicit Dispose, not from a finalizer,
            // and base.Dispose runs after it.
            if (disposing)
                _reader.Dispose();
            base.Dispose(disposing);
        }
    }
}
