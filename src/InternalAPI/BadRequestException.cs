namespace SharedFrontend.InternalAPI;

/// <summary>
/// A 400 response that is not a validation-errors body; its message is meant for the user.
/// </summary>
public class BadRequestException : HttpRequestException
{
    public BadRequestException(BadRequestErrorResponse response) : base(response.Message)
    {
        BadRequestErrorResponse = response;
    }

    public BadRequestErrorResponse BadRequestErrorResponse { get; }
}

public class BadRequestErrorResponse
{
    public string Message { get; set; } = string.Empty;
}
