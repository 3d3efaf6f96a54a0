using System;
using System.Linq;
using Newtonsoft.Json;

namespace actgui.Kernel.Enumeration
{
    /// <summary>
    /// Reads enums leniently: letters-only name match, defined integers, otherwise a fallback
    /// member. Writes the member name.
    /// </summary>
    public class TolerantEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            (IsNullableType(objectType)
                ? Nullable.GetUnderlyingType(objectType)
                : objectType).IsEnum;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Check if type is nullable
            bool isNullable = IsNullableType(objectType);

            // Get enum type
            Type enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            // Get enum member names
            string[] names = Enum.GetNames(enumType);

            if (reader.TokenType == JsonToken.String)
            {
                // Clean string to compare with letters only
                string enumText = string.Join("", ((string)reader.Value).ToString().Where(c => char.IsLetter(c)));

                if (!string.IsNullOrEmpty(enumText))
                {
                    // Compare with existing enum item names 
                    // And clean the comparison from non-alphabetic characters
                    var found = names.Where(n => string.Equals(n, enumText, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (found != null)
                    {
                        return Enum.Parse(enumType, found);
                    }
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                // Convert to int
                int enumNumber = Convert.ToInt32(reader.Value);

                // Compare with existing enum item
                if (((int[])Enum.GetValues(enumType)).Contains(enumNumber))
                {
                    return Enum.Parse(enumType, enumNumber.ToString());
                }
            }

            // Return if type is not nullable  
            if (!isNullable)
            {
                // Try take General by default
                var found = names.Where(n => string.Equals(n, "General", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                // Check if General exists
                if (found == null)
                {
                    // Try take Other as default
                    found = names.Where(n => string.Equals(n, "Other", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                }

                // Check if Other exists
                if (found == null)
                {
                    // Try to Unknown as default
                    found = names.Where(n => string.Equals(n, "Unknown", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                }

                // Still nothing found , take fist
                if (found == null)
                {
                    // Take first as default
                    found = names.First();
                }

                return Enum.Parse(enumType, found);
            }

            // Unmatched input becomes null only for nullable enum types.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
        private bool IsNullableType(Type t) =>
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
    }
}
