// Stand-in for LitJson (JSON mapping library): JsonMapper.ToObject<T>/ToJson and JsonData,
// handing on to Newtonsoft.Json with LitJson's conventions (public fields and properties,
// dictionaries with string keys, compact output, nulls written as null, new collections on read).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            Formatting = Formatting.None,
            DateParseHandling = DateParseHandling.None,   // date-like strings stay strings
        };

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }

    // A JSON value read into a field of type JsonData (e.g. HttpRetData.data) and written back as it came.
    [JsonConverter(typeof(JsonDataConverter))]
    public class JsonData
    {
        internal readonly JToken token;

        internal JsonData(JToken token)
        {
            this.token = token;
        }

        public JsonData this[string name]
        {
            get
            {
                JToken value = ((JObject)token)[name];
                if (value == null)
                    throw new KeyNotFoundException("The given key '" + name + "' was not present in the JsonData.");
                return new JsonData(value);
            }
        }

        public string ToJson()
        {
            return token.ToString(Formatting.None);
        }

        // As LitJson: a scalar gives its value; an object or array gives its JSON.
        public override string ToString()
        {
            JValue value = token as JValue;
            return value != null ? Convert.ToString(value.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty : ToJson();
        }
    }

    class JsonDataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JsonData);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return new JsonData(JToken.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ((JsonData)value).token.WriteTo(writer);
        }
    }
}
