using Shared.Enums;
using Shared.Types.Message;

namespace Shared.ViewModels.Message;

public class MessageV2ViewModel
{
    public string MessageV2Id { get; set; } = string.Empty;
    public Sender Sender { get; set; }
    public string Text { get; set; } = string.Empty;
    public PromptType MessagePromptType { get; set; }
    public string? MediaUrl { get; set; }
    public List<OptionViewModel> Options { get; set; } = [];
    public int ChoosableOptions { get; set; }
    public ConversationPart ConversationPart { get; set; }
    public TextToSpeechSetting TextToSpeechSetting { get; set; }
    public bool IsEndOfInterviewFoundMessage { get; set; }
    /// <summary>
    /// Set to a new instance by default, so views can read FlagInfo.Flags without a null check.
    /// </summary>
    public MessageFlagInfo FlagInfo { get; set; } = new();
    /// <summary>
    /// Nullable, unlike FlagInfo; every reader must check it for null first.
    /// </summary>
    public MessageAdminMetadata? AdminMetadata { get; set; }
}

public class MessageFlagInfo
{
    public List<FlaggedMessageViewModel> Flags { get; set; } = [];
    /// <summary>
    /// The reasons a participant can pick from when flagging.
    /// </summary>
    public List<string> Reasons { get; set; } = [];
}

public class MessageAdminMetadata
{
    public MessageMetadata Metadata { get; set; } = new();
}

public class MessageMetadata
{
    public ParticipantReplyAnalysis? ParticipantReplyAnalysis { get; set; }
}

public class FlaggedMessageViewModel
{
    public string MessageV2Id { get; set; } = string.Empty;
    public string? Reason { get; set; }
    public string? ReasonDetails { get; set; }
    /// <summary>
    /// No offset is stored, so the Kind depends on whether the serialized value carried one.
    /// </summary>
    public DateTime CreatedAt { get; set; }
}
