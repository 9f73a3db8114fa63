/*
 * Base class for API clients. Derived clients run calls against IAPIClient through CallAPI, which
 * wraps the outcome in an ApiResponse instead of throwing. Exceptions are mapped by type to
 * user-facing messages, using the server's JSON message and the x-trace-id header when available,
 * and by default the message is shown as an error notification. The streaming overload wraps each
 * response block as it arrives; on failure it logs the exception and ends the sequence with one
 * error response. The task overload also publishes an AccessToPrivateBetaEvent when the mapped
 * message is the private-beta text.
 */
using AntDesign;
using EventAggregator.Blazor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MoreLinq;
using Shared.API;
using Shared.API.Participant.Session.ResponseBlocks;
using Shared.Constants;
using Shared.Extensions;
using System.Text.Json;
using SharedFrontend.Constants;
using SharedFrontend.Events;
using SharedFrontend.Extensions;

namespace SharedFrontend.InternalAPI;

public abstract class BaseClient
{
  private readonly ILogger<BaseClient> _logger;
  private readonly IEventAggregator _eventAggregator;
  private readonly NotificationService _antNotificationService;


  /// <summary>
  /// Resolves all dependencies up front; GetRequiredService throws if any one is unregistered, so
  /// construction fails instead of a later call.
  /// </summary>
  protected BaseClient(IServiceProvider sp)
  {
    _logger = sp.GetRequiredService<ILogger<BaseClient>>();
    _eventAggregator = sp.GetRequiredService<IEventAggregator>();
    _antNotificationService = sp.GetRequiredService<NotificationService>();

    APIClient = sp.GetRequiredService<IAPIClient>();
  }
    
  private static async IAsyncEnumerable<ApiResponse<IResponseBlock>> ExecuteApiCall(Func<Task<IAsyncEnumerable<IResponseBlock>>> action)
  {
    // The action is awaited only when enumeration begins, because an async iterator body does not
    // run until the first MoveNextAsync.
    await foreach (var response in await action())
    {
      yield return new ApiResponse<IResponseBlock>
      {
        Response = response,
        Success = true
      };
    }
  }
    
  protected IAsyncEnumerable<ApiResponse<IResponseBlock>> CallAPI(
    Func<Task<IAsyncEnumerable<IResponseBlock>>> action,
    bool showErrorMessage = true)
  {
    // Defer delays building the sequence until enumeration time. Catch replaces the rest of the
    // stream after an exception with a single failure item, so blocks already yielded stay
    // delivered and the consumer never sees the exception.
    return AsyncEnumerableEx.Defer(() => ExecuteApiCall(action))
      .Catch<ApiResponse<IResponseBlock>, Exception>(exception =>
      {
        _logger.LogWarning(exception, "Caught exception inside a deferred async enumerable.");
        var apiResponse = ApiResponseFromException<IResponseBlock>(exception);

        if (showErrorMessage)
          DisplayErrorMessageOnFailure(apiResponse);

        return AsyncEnumerableEx.Return(apiResponse);
      });
  }

  private ApiResponse<T> ApiResponseFromException<T>(Exception exception)
  {
    // RequestValidationException derives from HttpRequestException, so its case must stay above
    // the HttpRequestException case; otherwise it would get the network-error message.
    switch (exception)
    {
      case APIClientHttpException httpException:
        return HandleApiClientHttpException<T>(httpException);
      case BadRequestException badRequestException:
        return CreateErrorResponse<T>(badRequestException.BadRequestErrorResponse.Message);
      case RequestValidationException validationException:
        return HandleRequestValidationException<T>(validationException);
      case HttpRequestException httpRequestException:
        return HandleHttpRequestException<T>(httpRequestException);
      default:
        return CreateErrorResponse<T>("We had trouble completing this request - please try again. If the problem persists, please contact support.");
    }
  }

  private ApiResponse<T> HandleApiClientHttpException<T>(APIClientHttpException exception)
  {
    var traceId = GetTraceIdFromHeaders(exception);
    var errorMessage = TryParseErrorMessage(exception.ResponseBody) ?? "We had trouble completing this request - please try again. If the problem persists, please contact support.";
        
    return CreateErrorResponse<T>(errorMessage, traceId);
  }

  private ApiResponse<T> HandleRequestValidationException<T>(RequestValidationException exception)
  {
    // Flattens every field's errors into one message, one error per line; without errors the
    // generic message stands.
    var errorMessage = exception.ValidationErrorsResponse?.Errors?.Values.SelectMany(x => x).ToDelimitedString("\n")
      ?? "We had trouble completing this request - please try again. If the problem persists, please contact support.";

    return CreateErrorResponse<T>(errorMessage);
  }

  private ApiResponse<T> HandleHttpRequestException<T>(HttpRequestException exception)
  {
    // A message containing "Failed to fetch" gets the connectivity hint; any other
    // HttpRequestException gets the generic text.
    string errorMessage = exception.Message.Contains("Failed to fetch")
      ? "We are unable to complete your request. Please check your internet connection to make sure you're still connected."
      : "We had trouble completing this request - please try again. If the problem persists, please contact support.";
    return CreateErrorResponse<T>(errorMessage);
  }

  private static string? GetTraceIdFromHeaders(APIClientHttpException exception)
  {
    return exception.HttpResponseMessage.Headers.TryGetValues("x-trace-id", out var values)
      ? values.FirstOrDefault()
      : null;
  }

  private static string? TryParseErrorMessage(string responseBody)
  {
    // Bodies that are not JSON, or that parse to a null document, yield null so the caller falls
    // back to the generic message; otherwise the document is disposed when the method returns.
    if (!responseBody.TryParseJson(out var document)) return null;
    if (document == null) return null;
    using var _ = document;

    // Tries "Message" before "message", since the lookup is case-sensitive; a matching property
    // that is not a JSON string, such as a number or an object, yields null.
    if ((document.RootElement.TryGetProperty("Message", out var messageProperty)) ||
        (document.RootElement.TryGetProperty("message", out messageProperty)))
    {
      return messageProperty.ValueKind == JsonValueKind.String ? messageProperty.GetString() : null;
    }

    return null;
  }

  private ApiResponse<T> CreateErrorResponse<T>(string errorMessage, string? traceId = null)
  {
    return new ApiResponse<T>
    {
      Success = false,
      ErrorMessage = errorMessage,
      TraceId = traceId
    };
  }

  private void DisplayErrorMessageOnFailure<T>(ApiResponse<T> response)
  {
    if (response.Success || string.IsNullOrWhiteSpace(response.ErrorMessage))
      return;

    var message = response.ErrorMessage;
    if (!string.IsNullOrWhiteSpace(response.TraceId))
    {
      message += "\n" + ErrorMessageConstants.TraceIdMessage(response.TraceId);
    }

    // The notification task is discarded, so display is fire-and-forget and any exception from
    // opening the notification is not observed here.
    _ = DisplayNotification(message, type: NotificationType.Error);
  }

  /// <summary>
  /// Calls call Api and maps common errors. If applicable, an error message will be displayed on issue.
  /// </summary>
  protected async Task<ApiResponse<T>> CallAPI<T>(Func<Task<T>> action, bool showErrorMessage = true)
  {
    try
    {
      var result = await action();
      return new ApiResponse<T>()
      {
        Response = result,
        Success = true
      };
    }
    catch (Exception exception)
    {
      var response = ApiResponseFromException<T>(exception);

      // Uses an exact string comparison, so only this precise mapped message triggers the event,
      // and it is published before any notification is shown.
      if (response.ErrorMessage == "Please contact support to request access to our private beta")
        await _eventAggregator.PublishAsync(new AccessToPrivateBetaEvent() { HasAccess = false });

      if (showErrorMessage)
      {
        DisplayErrorMessageOnFailure(response);
      }

      return response;
    }
  }

  /// <summary>
  /// Displays a notification to the user in the bottom right corner of the screen.
  /// </summary>
  private async Task<string> DisplayNotification(string message, string? description = null, double duration = AntDesignConstants.NotificationDuration,
    NotificationType type = NotificationType.Info, Action<string>? action = null, string? key = null)
  {
    // Passes action as the click callback with no close callback, and the placement is always
    // BottomRight.
    return await _antNotificationService.Display(message, description, duration, NotificationPlacement.BottomRight,
      type, action, key: key);
  }

  protected IAPIClient APIClient { get; }
}
