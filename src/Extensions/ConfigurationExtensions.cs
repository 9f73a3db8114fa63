/*
 * Reads the hub endpoint URL from the ApiUrls:HubEndpoint configuration key; the null-forgiving
 * operator only silences the nullable warning, so a missing key still returns null.
 */
using Microsoft.Extensions.Configuration;

namespace SharedFrontend.Extensions
{
  public static class ConfigurationExtensions
  {
    public static string GetHubConnection(this IConfiguration configuration)
    {
      return configuration["ApiUrls:HubEndpoint"]!;
    }
  }
}
