namespace Shared.Constants;

public static class ErrorMessageConstants
{
    /// <summary>
    /// The trace id is inserted as given, so an empty id still yields the whole sentence.
    /// </summary>
    public static string TraceIdMessage(string traceId) => $"If you contact support, please give them this trace id: {traceId}";
}
