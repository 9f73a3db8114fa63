using System.Text.Json;

namespace SharedFrontend.InternalAPI;

/// <summary>
/// One call for APIClient.PerformCall: the path under the API endpoint, its method and body.
/// </summary>
public class APIRequest
{
    public required string Url { get; init; }
    public HttpMethod HttpMethod { get; init; } = HttpMethod.Get;
    public HttpContent? Content { get; init; }
    public bool NeedsAuth { get; init; } = true;
    public JsonSerializerOptions JsonSerializerOptions { get; init; } = SerializationSettings.JsonSerializerOptions;
}
