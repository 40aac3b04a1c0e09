/*
 * Wraps Newtonsoft.Json. Objects serialize as indented JSON, and null or empty input returns
 * default(T) or null without calling the parser.
 */
using Newtonsoft.Json;

public static class JsonHelper
{
    public static string SerializeObject(object obj)
    {
        return JsonConvert.SerializeObject(obj, Formatting.Indented);
    }

    public static T DeserializeObject<T>(string content)
    {
        if (string.IsNullOrEmpty(content)) {
            return default(T);
        }

        return JsonConvert.DeserializeObject<T>(content);
    }

    /// <summary>
    /// The non-generic form returns an object of the given type, which callers must cast.
    /// </summary>
    public static object DeserializeObject(string content, System.Type t)
    {
        if (string.IsNullOrEmpty(content)) {
            return null;
        }

        return JsonConvert.DeserializeObject(content, t);
    }
}
