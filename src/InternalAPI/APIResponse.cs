namespace SharedFrontend.InternalAPI;

/// <summary>
/// A successful call's result with the response it was read from. For a result of type Stream the
/// body is handed on unread, as it arrives.
/// </summary>
public class APIResponse<T>
{
    public required HttpResponseMessage HttpResponseMessage { get; init; }
    public T? Result { get; init; }
}
