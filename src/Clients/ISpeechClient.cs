/*
 * Contract for the speech calls: a speech auth token, a generated answer, saved audio data and an
 * audio file, each scoped to a session id.
 */
using Shared.API;
using Shared.API.Speech;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Clients;

public interface ISpeechClient
{
    /// <summary>
    /// This method and GetMessageAudioFile return an ApiResponse wrapper, so the caller checks
    /// Success before reading Response, as SpeechToText does with the token.
    /// </summary>
    Task<ApiResponse<GenerateSpeechAuthTokenResponse>> GetAuthToken(string sessionId, CallApiOptions options = default);
    Task<GenerateAnswerFromPromptResponse> GenerateAnswerFromPrompt(string sessionId, GenerateAnswerFromPromptRequest request);
    Task<EmptyResponse> SaveMessageAudioData(string sessionId, SaveMessageAudioDataRequest request);
    Task<ApiResponse<GetMessageAudioFileResponse>> GetMessageAudioFile(string sessionId, GetMessageAudioFileRequest request, CallApiOptions options = default);

}
