/*
 * Reads a JSON number of seconds and turns it into an absolute DateTimeOffset by adding it to the
 * current local time; writing is refused.
 */
using System;
using JsonConverter = Newtonsoft.Json.JsonConverter;
using JsonReader = Newtonsoft.Json.JsonReader;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using JsonWriter = Newtonsoft.Json.JsonWriter;

namespace Prinonor.EntityModel.Synchronization.Util.JsonConverters.Converters
{
    public class ExpirationConverter : JsonConverter
    {
        public override bool CanRead => true;

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTimeOffset);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Requires an integer token, which Json.NET reads as Int64. A value of 3600 read at
            // 12:00 gives 13:00 at the local offset, so the result depends on when the JSON is
            // parsed.
            var expirationInSeconds = (long)reader.Value;

            return DateTimeOffset.Now.AddSeconds(expirationInSeconds);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer does not call this.
            throw new NotSupportedException();
        }
    }
}
