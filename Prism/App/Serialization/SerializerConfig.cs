/*
 * Shares one JSON serializer options instance, created once by the static constructor with web
 * defaults.
 */
namespace App.Serialization;

internal static class SerializerConfig
{
    internal static readonly System.Text.Json.JsonSerializerOptions Options;

    internal static System.Int32 Counter;

    static SerializerConfig()
    {
        // Web defaults give camelCase names and case-insensitive property matching.
        SerializerConfig.Options = new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web);
    }
}
