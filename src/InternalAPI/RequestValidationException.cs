namespace SharedFrontend.InternalAPI;

public class RequestValidationException : HttpRequestException
{
  public RequestValidationException(ValidationErrorsResponse response)
  {
    ValidationErrorsResponse = response;
  }

  /// <summary>
  /// Nullable, as are its Errors; the clients then fall back to the generic message.
  /// </summary>
  public ValidationErrorsResponse? ValidationErrorsResponse { get; }
}
