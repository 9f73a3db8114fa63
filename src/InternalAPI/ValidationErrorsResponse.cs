/*
 * Validation error payload; Errors maps keys to lists of messages, which BaseClient flattens into
 * one newline-separated message.
 */
namespace SharedFrontend.InternalAPI;

public class ValidationErrorsResponse
{
    public Dictionary<string, List<string>>? Errors { get; set; }
    public string? Type { get; set; }
    public string? Title { get; set; }
    public int Status { get; set; }
    public string? TraceId { get; set; }
}
