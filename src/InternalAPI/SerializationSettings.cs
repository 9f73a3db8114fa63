/*
 * Each read of the property builds a new options instance with case-insensitive property names, so
 * changes one caller makes never reach another.
 */
using System.Text.Json;

namespace SharedFrontend.InternalAPI;

public static class SerializationSettings
{
  public static JsonSerializerOptions JsonSerializerOptions => new JsonSerializerOptions()
  {
    PropertyNameCaseInsensitive = true
  };
}
