/*
 * A Blazor base component that gives derived components injected services, admin flags built from
 * cascading values, tracking of query-string changes, and wrapped API calls. On initialization it
 * reflects over properties marked with SupplyParameterFromQuery, records their current URL values
 * and subscribes to LocationChanged, so a later navigation that changes any tracked value calls
 * OnQueryStringParametersChangedAsync. OnParametersSetAsync compares the DisplayAdminDetails
 * cascading value with the last one seen and calls OnDisplayAdminDetailsChangedAsync when it
 * differs. Both CallAPI overloads turn exceptions into failed ApiResponse values through
 * ApiResponseFromException and can show a warning notification.
 */
using AntDesign;
using EventAggregator;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using SharedFrontend.InternalAPI;
using SharedFrontend.Helpers;
using Microsoft.JSInterop;
using Shared.API;
using Shared.API.Participant.Session.ResponseBlocks;
using System.Collections.Specialized;
using System.Reflection;
using System.Text.Json;
using System.Web;
using MoreLinq.Extensions;
using Shared.Constants;
using SharedFrontend.Constants;
using SharedFrontend.Events;
using SharedFrontend.Extensions;
using Shared.Extensions;
using TextCopy;

namespace SharedFrontend.Components;

public class BaseComponent : ComponentBase, IDisposable
{
    /// <summary>
    /// Maps each tracked query parameter name to its last seen value, where null means the
    /// parameter was absent from the URL; the keys are fixed once in OnInitializedAsync.
    /// </summary>
    private Dictionary<string, string?> _trackedQueryStringParameters = new();

    [Inject]
    public ILogger<BaseComponent> Logger { get; set; }
    [Inject]
    public IJSRuntime JS { get; set; }
    [Inject]
    public NavigationManager NavigationManager { get; set; }
    [Inject]
    public NotificationService NotificationService { get; set; }
    [Inject]
    public IEventAggregator EventAggregator { get; set; }
    [Inject]
    public IClipboard Clipboard { get; set; }
    [CascadingParameter(Name = "IsAdmin")]
    public required bool? IsAdminCascadingValue { get; set; }
    [CascadingParameter(Name = "DisplayAdminDetails")]
    public bool DisplayAdminDetailsCascadingValue { get; set; }
    /// <summary>
    /// A null cascading value, as when no ancestor supplies it, counts as not admin.
    /// </summary>
    public bool IsAdmin => IsAdminCascadingValue == true;
    /// <summary>
    /// Admin details show only for admins, so a non-admin with DisplayAdminDetails set to true
    /// still gets false.
    /// </summary>
    public bool DisplayAdminDetails => IsAdmin && DisplayAdminDetailsCascadingValue;

    private bool _disposed;
    /// <summary>
    /// Holds the last DisplayAdminDetails value seen, so OnParametersSetAsync can tell when it
    /// changes.
    /// </summary>
    private bool _oldDisplayAdminDetailsCascadingValue;

    protected override Task OnInitializedAsync()
    {
        // Seeding this before the first OnParametersSetAsync means the initial value is never
        // reported as a change.
        _oldDisplayAdminDetailsCascadingValue = DisplayAdminDetailsCascadingValue;
        
        // Set up the query string listener (if necessary).
        // Get query string parameter names
        var queryStringPropertyNames = GetType().GetProperties()
            .Select(property => property.GetCustomAttribute<SupplyParameterFromQueryAttribute>() is { } attribute
                ? attribute.Name ?? property.Name
                : null)
            .Where(name => name != null);
        
        // Each name comes from the attribute's Name, falling back to the property name; two
        // properties resolving to the same name make ToDictionary throw.
        _trackedQueryStringParameters = queryStringPropertyNames.ToDictionary(name => name!, _ => (string?)null);

        // The handler is attached only when there is something to track; the unconditional removal
        // in Dispose has no effect when it was never added.
        if (_trackedQueryStringParameters.Any())
        {
            Logger.LogInformation(
                "Tracking query string parameters: " + string.Join(", ", _trackedQueryStringParameters.Keys)
            );
            NavigationManager.LocationChanged += HandleQueryParametersChanged;
            // Reading the current URL here means later navigations compare against real values
            // rather than nulls; OnQueryStringParametersChangedAsync is not called for this
            // initial read.
            UpdateTrackedQueryParameterValues(HttpUtility.ParseQueryString(new Uri(NavigationManager.Uri).Query));
        }

        return Task.CompletedTask;
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // For example, a change from false to true runs the hook once, and the stored value is
        // updated only after the hook completes.
        if (DisplayAdminDetailsCascadingValue != _oldDisplayAdminDetailsCascadingValue)
        {
            await OnDisplayAdminDetailsChangedAsync();
            _oldDisplayAdminDetailsCascadingValue = DisplayAdminDetailsCascadingValue;
        }
    }

    protected virtual Task OnDisplayAdminDetailsChangedAsync()
    {
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Event handlers must return void, so this is async void; it does nothing when no tracked
    /// value differs.
    /// </summary>
    private async void HandleQueryParametersChanged(object? sender, LocationChangedEventArgs e)
    {
        // Check if the query-string parameter has changed.
        Uri uri = new Uri(e.Location); // Get the new location
        NameValueCollection parsedQueryString = HttpUtility.ParseQueryString(uri.Query);
        if (AnyQueryStringValuesChanged(parsedQueryString))
        {
            Logger.LogInformation("BaseComponent: Query string parameters changed");
            // Update the tracked query parameter values
            UpdateTrackedQueryParameterValues(parsedQueryString);
            // Invoke the supplied callback
            await OnQueryStringParametersChangedAsync();
        }
    }
    
    /// <summary>
    /// Get returns null for a missing key, so a parameter that stays absent matches its stored
    /// null. For example, a stored page of "2" and a new URL with ?page=3 returns true. A key
    /// repeated in the URL comes back comma-joined.
    /// </summary>
    private bool AnyQueryStringValuesChanged(NameValueCollection parsedQueryString)
    {
        return _trackedQueryStringParameters.Any(
            pair => pair.Value != parsedQueryString.Get(pair.Key)
        );
    }
    
    private void UpdateTrackedQueryParameterValues(NameValueCollection parsedQueryString)
    {
        foreach (string key in _trackedQueryStringParameters.Keys)
        {
            _trackedQueryStringParameters[key] = parsedQueryString.Get(key);
        }

        // Log the tracked query parameter values
        Logger.LogInformation(
            "Updated query string parameters: " + string.Join(", ", _trackedQueryStringParameters.Select(
                    pair => $"{pair.Key}: {pair.Value}"
                )
            )
        );
    }
    
    protected virtual Task OnQueryStringParametersChangedAsync()
    {
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Defer postpones calling action until the sequence is enumerated. Catch then covers
    /// exceptions from action and from mid-stream, logs them, and ends the sequence with one failed
    /// response after any blocks already yielded.
    /// </summary>
    protected IAsyncEnumerable<ApiResponse<IResponseBlock?>?> CallAPI(Func<Task<IAsyncEnumerable<IResponseBlock?>>> action, bool showErrorMessage = true)
    {
        return AsyncEnumerableEx.Defer(() => ExecuteApiCall(action))
            .Catch((Exception exception) =>
            {
                Logger.LogWarning(exception, "Caught exception inside a deferred async enumerable.");
                var response = ApiResponseFromException<IResponseBlock?>(exception);
                if (showErrorMessage)
                {
                    DisplayErrorMessageOnFailure(response);
                }
                return AsyncEnumerableEx.Return<ApiResponse<IResponseBlock?>?>(response);
            });
    }

    /// <summary>
    /// Every block, including a null one, is wrapped with Success set to true.
    /// </summary>
    private static async IAsyncEnumerable<ApiResponse<IResponseBlock?>?> ExecuteApiCall(Func<Task<IAsyncEnumerable<IResponseBlock?>>> action)
    {
        var asyncEnumerable = await action();
        
        await foreach (var block in asyncEnumerable)
        {
            yield return new ApiResponse<IResponseBlock?>
            {
                Response = block,
                Success = true
            };
        }
    }

    /// <summary>
    /// Type checks run in order and the first match picks the message; customErrorHandling is never
    /// set to true here.
    /// </summary>
    private ApiResponse<T?> ApiResponseFromException<T>(Exception e)
    {
        string? message;
        bool customErrorHandling = false;
        string? traceId = null;
        if (e is APIClientHttpException httpException && httpException.HttpResponseMessage != null)
        {
            // Only an APIClientHttpException that carries a response message yields a trace ID,
            // taken from the first x-trace-id header value; otherwise it stays null.
            httpException.HttpResponseMessage.Headers.TryGetValues("x-trace-id", out var traceIds);
            traceId = traceIds?.FirstOrDefault();
        }

        if (e is BadRequestException badRequestException)
        {
            // we want to extract the full error message from the response body.
            message = badRequestException.BadRequestErrorResponse.Message;
        }
        else if (e is APIClientHttpException clientHttpException)
        {
            // A JSON body gives its Message or message property. A body that does not parse is
            // shown raw.
            if (clientHttpException.ResponseBody.TryParseJson(out JsonDocument? json))
            {
                // Disposes the JsonDocument when this block ends, which returns its pooled memory.
                using var _ = json;
                if (json!.RootElement.TryGetProperty("Message", out JsonElement messageElement) ||
                    json.RootElement.TryGetProperty("message", out messageElement))
                {
                    try
                    {
                        // GetString throws InvalidOperationException when the property is not a
                        // JSON string, for example a number, so the catch falls back to the
                        // generic text.
                        message = messageElement.GetString();
                    }
                    catch
                    {
                        message =
                            "We had trouble completing this request - please try again. If the problem persists, please contact support.";
                    }
                }
                else
                {
                    message =
                        "We had trouble completing this request - please try again. If the problem persists, please contact support.";
                }
            }
            else
            {
                message = clientHttpException.ResponseBody;
            }
        }
        else if (e is RequestValidationException validationException)
        {
            // All validation messages from every field are flattened into one message, one per
            // line; without errors the generic text stands.
            message = validationException.ValidationErrorsResponse?.Errors?.Values.SelectMany(x => x).ToList().ToDelimitedString("\n")
                ?? "We had trouble completing this request - please try again. If the problem persists, please contact support.";
        }
        else if (e is HttpRequestException httpRequestException)
        {
            // A network failure whose message contains "Failed to fetch" gets the connection
            // advice; any other HttpRequestException gets the generic text.
            if (httpRequestException.Message.Contains("Failed to fetch"))
            {
                message =
                    "We are unable to complete your request. Please check your internet connection to make sure you're still connected.";
            }
            else
            {
                message =
                    "We had trouble completing this request - please try again. If the problem persists, please contact support.";
            }
        }
        else
        {
            message =
                "We had trouble completing this request - please try again. If the problem persists, please contact support.";
        }

        return new ApiResponse<T?>
        {
            Success = false,
            ErrorMessage = message,
            CustomErrorHandling = customErrorHandling,
            TraceId = traceId
        };
    }

    private void DisplayErrorMessageOnFailure<T>(ApiResponse<T?> response)
    {
        // Nothing is shown for a successful response or for a blank error message.
        if (!response.Success && !string.IsNullOrWhiteSpace(response.ErrorMessage))
        {
            string displayMessage = response.ErrorMessage;
            if (!string.IsNullOrWhiteSpace(response.TraceId))
            {
                // The trace ID text goes on its own line under the error message.
                displayMessage += "\n" + ErrorMessageConstants.TraceIdMessage(response.TraceId);
            }
            DisplayNotification(displayMessage, type: NotificationType.Warning);
        }
    }
    
    /// <summary>
    /// Success is false when action returns null, even though nothing was thrown; in that case
    /// ErrorMessage stays null and no notification appears. For example, an action returning a
    /// non-null object gives Success true.
    /// </summary>
    protected async Task<ApiResponse<T?>> CallAPI<T>(Func<Task<T>> action, bool showErrorMessage = true)
    {
        try
        {
            T response = await action();
            return new ApiResponse<T?>
            {
                Response = response,
                Success = response != null
            };
        }
        catch (Exception e)
        {
            var response = ApiResponseFromException<T?>(e);
            
            // An exact match on this text publishes the event before any notification, and the
            // event is sent even when showErrorMessage is false.
            if (response.ErrorMessage == "Please contact support to request access to our private beta")
            {
                await EventAggregator.PublishAsync(new AccessToPrivateBetaEvent {HasAccess = false});
            }
            if (showErrorMessage)
            {
                DisplayErrorMessageOnFailure(response);
            }
            return response;
        }
    }

    public async Task<string?> DisplayNotification(string message, string? description = null, double duration = AntDesignConstants.NotificationDuration, NotificationType type = NotificationType.Info, Action<string>? action = null, string? key = null)
    {
        // Every notification from here is placed at the bottom right; the result is whatever
        // NotificationService.Display returns.
        return await NotificationService.Display(message, description, duration, NotificationPlacement.BottomRight, type, action, key: key);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// _disposed makes repeated calls no-ops. The LocationChanged handler is removed only when
    /// disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        if (disposing)
        {
            NavigationManager.LocationChanged -= HandleQueryParametersChanged;
        }

        _disposed = true;
    }
}
