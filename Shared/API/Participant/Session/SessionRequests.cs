using Shared.ViewModels;

namespace Shared.API.Participant.Session;

/// <summary>
/// Choices, Text and AudioData may each be left empty or null in one reply.
/// </summary>
public class ReplyRequest
{
    public string PreviousMessageId { get; set; } = string.Empty;
    public List<string> Choices { get; set; } = [];
    public string? Text { get; set; }
    public AudioDataViewModel? AudioData { get; set; }
}

public class ClarifyRequest
{
    public string PreviousMessageId { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}
