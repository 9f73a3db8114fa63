namespace Shared.API.Speech;

public class GenerateSpeechAuthTokenResponse
{
    public string Token { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
}

/// <summary>
/// Asks for the option choices that a free answer to the given message picks, returned as Choices.
/// </summary>
public class GenerateAnswerFromPromptRequest
{
    public string MessageV2Id { get; set; } = string.Empty;
    public string UserResponse { get; set; } = string.Empty;
}

public class GenerateAnswerFromPromptResponse
{
    /// <summary>
    /// Option id to option text, for each option the answer picks.
    /// </summary>
    public Dictionary<string, string> Choices { get; set; } = [];
}

public class SaveMessageAudioDataRequest
{
    public string SessionId { get; set; } = string.Empty;
    public string MessageV2Id { get; set; } = string.Empty;
    /// <summary>
    /// System.Text.Json writes a byte array as a base64 string, so JSON bodies grow by about a
    /// third.
    /// </summary>
    public byte[] AudioData { get; set; } = [];
}

public class GetMessageAudioFileRequest
{
    public string MessageV2Id { get; set; } = string.Empty;
}

public class GetMessageAudioFileResponse
{
    public byte[] AudioData { get; set; } = [];
}
