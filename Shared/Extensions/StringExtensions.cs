using System.Text.Json;

namespace Shared.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// A true result hands over a document the caller must dispose; null or whitespace gives false
    /// without parsing.
    /// </summary>
    public static bool TryParseJson(this string? text, out JsonDocument? document)
    {
        document = null;
        if (string.IsNullOrWhiteSpace(text))
            return false;

        try
        {
            document = JsonDocument.Parse(text);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Only null and "" map to null; whitespace is kept.
    /// </summary>
    public static string? NullIfEmpty(this string? text) => string.IsNullOrEmpty(text) ? null : text;
}
