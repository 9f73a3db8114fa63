using Microsoft.Extensions.Configuration;

namespace Shared.Extensions;

public static class ConfigurationExtensions
{
    public const int DefaultMaxMessageCharacterLimit = 2000;

    /// <summary>
    /// "MaxMessageCharacterLimit"; a missing, unreadable or non-positive value gives the default.
    /// </summary>
    public static int GetMaxMessageCharacterLimit(this IConfiguration configuration)
    {
        return int.TryParse(configuration["MaxMessageCharacterLimit"], out var limit) && limit > 0
            ? limit
            : DefaultMaxMessageCharacterLimit;
    }

    public static string GetAPIEndpoint(this IConfiguration configuration)
    {
        // The ! only silences the nullable warning; a missing key still returns null here.
        return configuration["ApiUrls:APIEndpoint"]!;
    }
}
