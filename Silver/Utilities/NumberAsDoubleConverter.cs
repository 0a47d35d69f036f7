using System.Text.Json;
using System.Text.Json.Serialization;

namespace Silver.Utilities
{
    /// <summary>
    /// Reads a JSON number into an object property as a boxed double.
    /// </summary>
    public class NumberAsDoubleConverter : JsonConverter<object>
    {
        public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => reader.TokenType == JsonTokenType.Number ? reader.GetDouble() : JsonElement.ParseValue(ref reader);

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
