// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the small OData
// bodies and value types that Microsoft.Graph 4's requests and models use, and the marker
// interfaces its models implement.
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml;

namespace Microsoft.Graph
{
    /// <summary>The body of a $ref request: { "@odata.id": ... }.</summary>
    public class ReferenceRequestBody
    {
        [JsonPropertyName("@odata.id")]
        public string ODataId { get; set; }
    }

    public class ODataMethodStringResponse
    {
        [JsonPropertyName("value")]
        public string Value { get; set; }
    }

    public class ODataMethodBooleanResponse
    {
        [JsonPropertyName("value")]
        public bool? Value { get; set; }
    }

    public class ODataMethodIntResponse
    {
        [JsonPropertyName("value")]
        public int? Value { get; set; }
    }

    /// <summary>An Edm.Date, written yyyy-MM-dd.</summary>
    [JsonConverter(typeof(DateConverter))]
    public class Date
    {
        public Date(int year, int month, int day)
        {
            DateTime = new DateTime(year, month, day);
        }

        /// <summary>
        /// Only this internal DateTime holds the value in this stub, whereas the library's Date
        /// also exposes public Year, Month and Day properties, so code that reads them compiles
        /// only against the library.
        /// </summary>
        internal DateTime DateTime { get; }

        public override string ToString() => DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    internal class DateConverter : JsonConverter<Date>
    {
        public override Date Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            DateTime value = DateTime.ParseExact(reader.GetString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            return new Date(value.Year, value.Month, value.Day);
        }

        public override void Write(Utf8JsonWriter writer, Date value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    }

    /// <summary>An Edm.TimeOfDay, written HH:mm:ss.</summary>
    [JsonConverter(typeof(TimeOfDayConverter))]
    public class TimeOfDay
    {
        public TimeOfDay(int hour, int minute, int second)
        {
            DateTime = new DateTime(1, 1, 1, hour, minute, second);
        }

        internal DateTime DateTime { get; }

        public override string ToString() => DateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }

    internal class TimeOfDayConverter : JsonConverter<TimeOfDay>
    {
        public override TimeOfDay Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            DateTime value = DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture);
            return new TimeOfDay(value.Hour, value.Minute, value.Second);
        }

        public override void Write(Utf8JsonWriter writer, TimeOfDay value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    }

    /// <summary>An Edm.Duration, written as an ISO 8601 duration (PT1H30M).</summary>
    [JsonConverter(typeof(DurationConverter))]
    public class Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        internal TimeSpan TimeSpan { get; }

        public override string ToString() => XmlConvert.ToString(TimeSpan);
    }

    internal class DurationConverter : JsonConverter<Duration>
    {
        public override Duration Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new Duration(XmlConvert.ToTimeSpan(reader.GetString()));

        public override void Write(Utf8JsonWriter writer, Duration value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    }

    /// <summary>
    /// These marker interfaces are empty in this stub, whereas the library's declare members
    /// (IUploadSession, for example, its upload URL, expiration time and next expected ranges), so
    /// models here can implement them without having those members.
    /// </summary>
    public interface IUploadSession
    {
    }

    public interface IDecryptableContent
    {
    }

    public interface IEncryptableSubscription
    {
    }

    public interface IEncryptedContentBearer<T>
    {
    }

    public interface ITokenValidable<T1, T2>
    {
    }
}
