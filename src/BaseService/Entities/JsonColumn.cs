using System.Text.Json;

namespace GALREVAN.BaseService.Entities
{
    /// <summary>
    /// Reads and writes the JSON text columns behind the entities' list views.
    /// </summary>
    internal static class JsonColumn
    {
        public static T Read<T>(string json) where T : class
        {
            return json == null ? null : JsonSerializer.Deserialize<T>(json);
        }

        public static string Write<T>(T value) where T : class
        {
            return value == null ? null : JsonSerializer.Serialize(value);
        }
    }
}
