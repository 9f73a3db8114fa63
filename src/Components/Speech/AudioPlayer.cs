/*
 * Wraps a browser-side audio player script for .NET callers. InitializeAudioPlayerAsync imports
 * the script module and creates one player object. Every other method forwards a call by name to
 * that object, so initialization must finish first, or the call meets a null reference. Text can
 * be spoken through a local service or through Azure with a token and region, or audio bytes can
 * be played directly. Disposal releases the player and then the module.
 */
using Microsoft.JSInterop;

namespace SharedFrontend.Components.Speech;

public class AudioPlayer : IAsyncDisposable
{
    private IJSRuntime _jsRuntime;
    private IJSObjectReference _audioPlayerInstance;
    private IJSObjectReference? _module;

    public AudioPlayer(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task PlayAsync()
    {
        await _audioPlayerInstance.InvokeVoidAsync("play");
    }

    public async Task InitializeAudioPlayerAsync(object options)
    {
        // Imports the script module, kept until disposal, then asks it to create a player with the
        // given options.
        _audioPlayerInstance = await (_module = await _jsRuntime
            .InvokeAsync<IJSObjectReference>("import", "./_content/SharedFrontend/scripts/audioplayer.js"))
            .InvokeAsync<IJSObjectReference>("createAudioPlayer", options);
    }

    public async Task SpeakTextUsingLocalSpeechService(string text)
    {
        await _audioPlayerInstance.InvokeVoidAsync("playAudioFromText", new { text });
    }

    public async Task StopSpeaking()
    {
        await _audioPlayerInstance.InvokeVoidAsync("stopAudio");
    }

    public async Task ResumeSpeaking()
    {
        await _audioPlayerInstance.InvokeVoidAsync("resumeAudio");
    }

    /// <summary>
    /// Returns whatever boolean the script's resumeAudioFromBeginning function reports.
    /// </summary>
    public async Task<bool> ResumeSpeakingFromBeginning()
    {
        return await _audioPlayerInstance.InvokeAsync<bool>("resumeAudioFromBeginning");
    }

    public async Task SpeakTextFromAudioData(byte[] data)
    {
        await _audioPlayerInstance.InvokeVoidAsync("playAudioFromBlob", data);
    }

    public async Task SpeakTextFromAzure(string text, string authToken, string region)
    {
        await _audioPlayerInstance.InvokeVoidAsync("generateSpeechFromText", new { text, authToken, region });
    }
    
    /// <summary>
    /// Asks the script to build a player UI for the element with the given id, using the supplied
    /// audio bytes and format.
    /// </summary>
    public async Task InitializeAudioPlayerUi(string id, byte[] data, string format)
    {
        await _audioPlayerInstance.InvokeVoidAsync("initializeAudioPlayerUI", new { id, data, format });
    }

    /// <summary>
    /// Disposal may run before initialization or after the browser connection is gone, so a missing
    /// instance or module is skipped and errors are swallowed.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            if (_audioPlayerInstance is not null)
            {
                await _audioPlayerInstance.DisposeAsync();
            }
            if (_module is not null)
            {
                await _module.DisposeAsync();
            }
        }
        catch
        {
            // ignored
        }
    }
}

/// <summary>
/// An options shape a player can be created with. It carries a reference the script can use to call
/// back into a .NET object, plus a callback name string.
/// </summary>
public class AudioPlayerOptions<TValue> where TValue : class
{
    public required DotNetObjectReference<TValue> DotnetHelper { get; set; }
    public string EndCallback { get; set; }
}
