/*
 * Thin wrappers over Newtonsoft.Json with default settings. FromJson returns default for null
 * input without calling the deserializer, ToJson serializes compactly and ToJsonFormatted
 * serializes with indentation.
 */
using Newtonsoft.Json;

namespace GuitarFretboard.Extensions;

public static class JsonExtensions
{
    public static T? FromJson<T>(this string json)
    {
        if (json == null)
        {
            return default;
        }

        return JsonConvert.DeserializeObject<T>(json);
    }
    
    public static string ToJson(this object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public static string ToJsonFormatted(this object obj)
    {
        return JsonConvert.SerializeObject(obj, Formatting.Indented);
    }
}
