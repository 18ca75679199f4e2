/*
 * Read-only Json.NET converter for decimal and decimal?. It accepts numeric tokens and numeric
 * strings, and returns null only for a JSON null when the target type is nullable.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prinonor.Common.Util.JsonConverters.Converters
{
    public class JsonDecimalConverter : JsonConverter
    {
        /// <summary>
        /// Fixed culture, so the parsing of strings does not depend on the device's current
        /// culture.
        /// </summary>
        static readonly IFormatProvider _formatProvider = CultureInfo.GetCultureInfo("en-EN");
    
        public override bool CanRead => true;
        /// <summary>
        /// With CanWrite false, Json.NET writes decimals itself and does not call WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(decimal) || objectType == typeof(decimal?);
        }
    
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            
            if (token.Type == JTokenType.Float || token.Type == JTokenType.Integer)
            {
                // Json.NET converts both floats and integers, so 5 and 5.0 both yield 5m.
                return token.ToObject<decimal>();
            }
            
            // decimal.Parse throws FormatException for text such as "" or "abc", and that
            // exception propagates unchanged.
            if (token.Type == JTokenType.String)
            {
                // Hier deuten wir die Nummer im Englischen, da im Deutschen das Dezimaltrennzeichen ein Komma ist.
                return decimal.Parse(token.ToString(), _formatProvider);
            }
            
            // A null read into a plain decimal falls through to the exception below.
            if (token.Type == JTokenType.Null && objectType == typeof(decimal?))
            {
                return null;
            }
            
            // Booleans, objects, arrays and other token types all end here.
            throw new JsonSerializationException("Unexpected token type: " + token.Type);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        { 
            throw new NotSupportedException();
        }
    }
}
