namespace SharedFrontend.InternalAPI;

public class RequestValidationException : HttpRequestException
{
  public RequestValidationException(ValidationErrorsResponse response)
  {
    ValidationErrorsResponse = response;
  }

  /// <summary>
  /// Nullable, yet BaseClient dereferences it and its Errors without checks.
  /// </summary>
  public ValidationErrorsResponse? ValidationErrorsResponse { get; }
}
