/*
 * Serializes documents for the Cosmos DB SDK with Json.NET: property names are camel-cased, nulls
 * are left out, and dates keep their kind when read and written. FromStream reads the SDK's
 * response stream into the requested type and disposes the stream. ToStream writes compact JSON
 * into a new MemoryStream, which is rewound and handed back for the SDK to send.
 */
using Microsoft.Azure.Cosmos;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Text;

namespace MivaVex.SecurityManager.Repository.CosmosDbInfrastructure
{
    public class CustomCosmosJsonNetSerializer : CosmosSerializer
    {
        /// <summary>
        /// UTF-8 without a byte order mark, throwing on invalid bytes rather than substituting
        /// characters.
        /// </summary>
        private static readonly Encoding DefaultEncoding = new UTF8Encoding(false, true);
        private readonly JsonSerializer Serializer;
        private readonly JsonSerializerSettings serializerSettings;

        public CustomCosmosJsonNetSerializer()
            : this(createDefaultVoyagerSettings())
        {
        }

        public CustomCosmosJsonNetSerializer(JsonSerializerSettings serializerSettings)
        {
            this.serializerSettings = serializerSettings;
            this.Serializer = JsonSerializer.Create(this.serializerSettings);
        }

        /// <summary>
        /// IsoDateTimeConverter with AssumeUniversal reads a date string without an offset as UTC.
        /// MetadataPropertyHandling.Ignore means $-prefixed properties get no special meaning.
        /// </summary>
        private static JsonSerializerSettings createDefaultVoyagerSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver() { NamingStrategy = new CamelCaseNamingStrategy() },
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                DateParseHandling = DateParseHandling.DateTime,
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = { new IsoDateTimeConverter() { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal } }
            };
        }

        /// <summary>
        /// Convert a Stream to the passed in type
        /// </summary>
        /// <typeparam name="T">The type of object that should be deserialized</typeparam>
        /// <param name="stream">The stream to deserialize</param>
        /// <returns>The object representing the deserialized stream</returns>
        public override T FromStream<T>(Stream stream)
        {
            using (stream)
            {
                if (typeof(Stream).IsAssignableFrom(typeof(T)))
                {
                    return (T)(object)stream;
                }

                using (StreamReader sr = new StreamReader(stream))
                {
                    using (JsonTextReader jsonTextReader = new JsonTextReader(sr))
                    {
                        return this.Serializer.Deserialize<T>(jsonTextReader);
                    }
                }
            }
        }

        public override Stream ToStream<T>(T input)
        {
            MemoryStream streamPayload = new MemoryStream();

            // leaveOpen keeps the MemoryStream usable after the writer is disposed; the flushes
            // push buffered text into it before that happens.
            using (StreamWriter streamWriter = new StreamWriter(streamPayload, encoding: DefaultEncoding, bufferSize: 1024, leaveOpen: true))
            {
                using (JsonWriter writer = new JsonTextWriter(streamWriter))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.None;
                    this.Serializer.Serialize(writer, input);
                    writer.Flush();
                    streamWriter.Flush();
                }
            }

            // Rewound so the reader starts at the first byte instead of the end of what was
            // written.
            streamPayload.Position = 0;
            return streamPayload;
        }
    }
}
