using System.Text.Json;

/// <summary>
/// Reads and writes an array as the JSON object {"array":[...]}, the form kept in Prefs. Like
/// Unity's JsonUtility, the public fields of the items are what is written and read.
/// </summary>
public static class JsonHelper
{
    private class Wrapper<T>
    {
        public T[] array;
    }

    private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };

    public static T[] GetArrayFromJsonSimple<T>(string json)
    {
        return JsonSerializer.Deserialize<Wrapper<T>>(json, sOptions).array;
    }

    public static string GetJsonFromArraySimple<T>(T[] array)
    {
        return JsonSerializer.Serialize(new Wrapper<T> { array = array }, sOptions);
    }
}
