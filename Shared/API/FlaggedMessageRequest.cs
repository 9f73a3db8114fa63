namespace Shared.API;

public class FlaggedMessageRequest
{
    public string MessageV2Id { get; set; } = string.Empty;
    /// <summary>
    /// Reason and ReasonDetails may both be null; only the message id has a default.
    /// </summary>
    public string? Reason { get; set; }
    public string? ReasonDetails { get; set; }
}
