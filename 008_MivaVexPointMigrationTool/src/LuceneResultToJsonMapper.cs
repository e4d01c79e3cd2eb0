/*
 * Turns Lucene result rows into a JSON array of flat objects, one property per field, written into
 * an in-memory stream. Fields named in _complexArrayTypes hold JSON text, which is parsed and
 * written as nested JSON instead of as a quoted string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Collections.Generic;
using System.IO;

namespace MivaVex.Point.MigrationTool
{
    public class LuceneResultToJsonMapper : IDisposable
    {
        private readonly MemoryStream _memoryStream;
        private readonly StreamWriter _streamWriter;
        private readonly JsonTextWriter _jsonTextWriter;

        private readonly HashSet<string> _complexArrayTypes = new HashSet<string>() {
            "ExtendedProperties",
            "ModifiedProperties",
            "Actor",
            "Target"
        };

        public LuceneResultToJsonMapper()
        {
            _memoryStream = new MemoryStream();
            _streamWriter = new StreamWriter(_memoryStream);
            _jsonTextWriter = new JsonTextWriter(_streamWriter) { Formatting = Formatting.None };
        }

        public MemoryStream MapIndexResultToJson(IEnumerable<IIndexSearchResultRow> searchResult)
        {
            _jsonTextWriter.WriteStartArray();
            foreach (var searchResultRow in searchResult)
            {
                _jsonTextWriter.WriteStartObject();

                foreach (var keyValue in searchResultRow.Fields)
                {
                    _jsonTextWriter.WritePropertyName(keyValue.Key);

                    // For these fields a stored string value of [{"a":1}] is emitted as a real
                    // array rather than as a string. Text that is not valid JSON throws from the
                    // parse.
                    if (_complexArrayTypes.Contains(keyValue.Key) && keyValue.Value.Value is string resultValue)
                    {
                        var deserializedResult = JsonConvert.DeserializeObject(resultValue);

                        if (deserializedResult is JArray resultWriter)
                        {
                            _jsonTextWriter.WriteStartArray();
                            foreach (var entry in resultWriter)
                                entry.WriteTo(_jsonTextWriter);
                            _jsonTextWriter.WriteEndArray();
                        }
                        else
                        {
                            // Objects and scalars parsed from the text are copied as tokens, and
                            // any other result, such as null, goes through WriteValue.
                            if (deserializedResult is JToken resultToken)
                                resultToken.WriteTo(_jsonTextWriter);
                            else
                                _jsonTextWriter.WriteValue(deserializedResult);
                        }
                    }
                    else
                    {
                        _jsonTextWriter.WriteValue(keyValue.Value.Value);
                    }
                }

                _jsonTextWriter.WriteEndObject();

            }
            _jsonTextWriter.WriteEndArray();

            // Flushing pushes the buffered text into the memory stream, and rewinding lets the
            // caller read from the start. The stream belongs to this mapper and Dispose closes it,
            // so all reads must finish first.
            _streamWriter.Flush();
            _memoryStream.Seek(0, SeekOrigin.Begin);
            return _memoryStream;
        }

        public void Dispose()
        {
            _streamWriter.Dispose();
            _memoryStream.Dispose();
            ((IDisposable)_jsonTextWriter)?.Dispose();
        }
    }
}
