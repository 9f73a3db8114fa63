namespace Shared.API;

/// <summary>
/// The outcome of an API call as the front end sees it: the response on success, else the message
/// to show and the server's trace id.
/// </summary>
public class ApiResponse<T>
{
    public T? Response { get; set; }
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public string? TraceId { get; set; }
    public bool CustomErrorHandling { get; set; }
}
