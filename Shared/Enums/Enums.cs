namespace Shared.Enums;

/// <summary>
/// Without a string converter these enums serialize as numbers, so keep member order stable.
/// </summary>
public enum Sender
{
    Participant,
    AI,
    System
}

public enum PromptType
{
    OpenEnded,
    Selection,
    Multimedia,
    Image,
    Instruction,
    Conclusion
}

public enum ConversationPart
{
    Introduction,
    Question,
    Summary,
    Info,
    EndInterview
}

public enum InterviewStatus
{
    NotStarted,
    Completed
}

public enum AppType
{
    Admin,
    Participant
}

public enum TextToSpeechSetting
{
    Disabled,
    OnlyMessageText,
    MessageTextAndOptions
}

public enum SystemInterviewMode
{
    Standard
}
