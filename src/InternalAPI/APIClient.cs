using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Shared.API.Participant.Session.ResponseBlocks;
using Shared.Extensions;

namespace SharedFrontend.InternalAPI;

/// <summary>
/// Calls the internal API under its configured endpoint. Failed responses throw:
/// RequestValidationException for a 400 with validation errors, BadRequestException for another 400,
/// APIClientHttpException otherwise.
/// </summary>
public class APIClient : IAPIClient
{
    private readonly HttpClient _httpClient;
    private readonly IAccessTokenGetter _accessTokenGetter;
    private readonly string _apiEndpoint;
    private readonly ILogger<APIClient> _logger;
    /// <summary>
    /// Added to every request; a later value for the same key replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, string> _globalRequestHeaders = new();

    public APIClient(HttpClient httpClient, IAccessTokenGetter accessTokenGetter, string apiEndpoint, IJSRuntime js,
        IEventAggregator eventAggregator, ILogger<APIClient> logger)
    {
        _httpClient = httpClient;
        _accessTokenGetter = accessTokenGetter;
        _apiEndpoint = apiEndpoint;
        _logger = logger;
    }

    /// <summary>
    /// The shorter overloads default to needing auth and to the shared serializer options.
    /// </summary>
    public Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod)
    {
        return CallApi<T>(url, obj, httpMethod, true);
    }

    public Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod, bool needsAuth)
    {
        return CallApi<T>(url, obj, httpMethod, needsAuth, SerializationSettings.JsonSerializerOptions);
    }

    public async Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod, bool needsAuth, JsonSerializerOptions jsonSerializerSettings)
    {
        // A null obj sends no body; otherwise obj is serialized by its runtime type, so an
        // anonymous or derived object keeps all its properties.
        var response = await PerformCall<T>(new APIRequest
        {
            Url = url,
            HttpMethod = httpMethod,
            Content = obj is null ? null : JsonContent.Create(obj, obj.GetType(), options: jsonSerializerSettings),
            NeedsAuth = needsAuth,
            JsonSerializerOptions = jsonSerializerSettings
        });
        // Result is null when the body was empty and T is not EmptyResponse; the ! does not check
        // that.
        return response.Result!;
    }

    public async Task<IAsyncEnumerable<IResponseBlock>> CallApiStream(string url, object obj, HttpMethod httpMethod)
    {
        var options = SerializationSettings.JsonSerializerOptions;
        // Asking for Stream makes PerformCall hand back the body unread, so blocks are parsed as
        // they arrive.
        var stream = await CallApi<Stream>(url, obj, httpMethod, true, options);
        // The body must be one top-level JSON array of blocks; null elements are dropped.
        return JsonSerializer.DeserializeAsyncEnumerable<IResponseBlock>(stream, options)
            .Where(block => block is not null)
            .Select(block => block!);
    }

    /// <summary>
    /// Always a POST; the form's own content headers carry the multipart boundary.
    /// </summary>
    public async Task<T> CallApiWithMultipartForm<T>(string url, MultipartFormDataContent form, bool needsAuth = true)
    {
        var response = await PerformCall<T>(new APIRequest
        {
            Url = url,
            HttpMethod = HttpMethod.Post,
            Content = form,
            NeedsAuth = needsAuth
        });
        return response.Result!;
    }

    public void AddGlobalRequestHeader(string key, string value)
    {
        _globalRequestHeaders[key] = value;
    }

    /// <summary>
    /// The one place that sends. A result of type Stream is the body as it arrives; an empty body
    /// gives EmptyResponse.Instance for EmptyResponse and the default otherwise.
    /// </summary>
    public async Task<APIResponse<T>> PerformCall<T>(APIRequest apiRequest)
    {
        var streaming = typeof(T) == typeof(Stream);
        using var request = new HttpRequestMessage(apiRequest.HttpMethod, $"{_apiEndpoint.TrimEnd('/')}/{apiRequest.Url.TrimStart('/')}")
        {
            Content = apiRequest.Content
        };

        // TryAddWithoutValidation skips format checks, and a content header name such as
        // Content-Type is not added here.
        foreach (var (key, value) in _globalRequestHeaders)
            request.Headers.TryAddWithoutValidation(key, value);

        if (apiRequest.NeedsAuth)
        {
            var token = await _accessTokenGetter.RequestAccessToken();
            // A null or empty token sends the request without Authorization instead of failing.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        // Browser fetch buffers the whole body unless streaming is enabled per request.
        if (streaming)
            request.SetBrowserResponseStreamingEnabled(true);

        // ResponseHeadersRead returns before the body arrives, which the Stream result depends on.
        var response = await _httpClient.SendAsync(request,
            streaming ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead);

        // A failed status throws before any body handling, so callers never get an APIResponse for
        // it.
        if (!response.IsSuccessStatusCode)
            throw await ExceptionFromResponse(response, apiRequest.JsonSerializerOptions);

        // The response is not disposed here, so the stream stays open for the caller to read.
        if (streaming)
            return new APIResponse<T> { HttpResponseMessage = response, Result = (T)(object)await response.Content.ReadAsStreamAsync() };

        var body = await response.Content.ReadAsStringAsync();
        // A whitespace-only body counts as empty, as does a reply with no body at all.
        var result = string.IsNullOrWhiteSpace(body)
            ? typeof(T) == typeof(EmptyResponse) ? (T)(object)EmptyResponse.Instance : default
            : JsonSerializer.Deserialize<T>(body, apiRequest.JsonSerializerOptions);

        return new APIResponse<T> { HttpResponseMessage = response, Result = result };
    }

    private async Task<Exception> ExceptionFromResponse(HttpResponseMessage response, JsonSerializerOptions options)
    {
        var body = await response.Content.ReadAsStringAsync();
        // Only the method, URL and status code are logged, not the body.
        _logger.LogWarning("{Method} {Url} failed with {StatusCode}", response.RequestMessage?.Method, response.RequestMessage?.RequestUri, (int)response.StatusCode);

        // Only a 400 is inspected further; any other failure keeps the raw body in
        // APIClientHttpException.
        if (response.StatusCode != HttpStatusCode.BadRequest)
            return new APIClientHttpException(response, body);

        // Only a JSON object is checked for errors; arrays, strings and invalid JSON fall through
        // to the raw body.
        if (body.TryParseJson(out var document) && document!.RootElement.ValueKind == JsonValueKind.Object)
        {
            // Releases the parsed document when this block ends.
            using var _ = document;
            var validationErrors = document.RootElement.Deserialize<ValidationErrorsResponse>(options);
            // A present errors member wins over message, even when it holds no entries.
            if (validationErrors?.Errors is not null)
                return new RequestValidationException(validationErrors);

            var badRequest = document.RootElement.Deserialize<BadRequestErrorResponse>(options);
            // A blank message counts as no message.
            if (!string.IsNullOrWhiteSpace(badRequest?.Message))
                return new BadRequestException(badRequest);
        }

        // The raw body becomes the message, for example "boom" or an HTML page.
        return new BadRequestException(new BadRequestErrorResponse { Message = body });
    }
}
