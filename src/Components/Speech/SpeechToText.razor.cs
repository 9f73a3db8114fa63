/*
 * A Blazor component that drives a script-side audio recorder and reports its progress to a
 * parent. StartRecording imports the script module and creates a recorder holding a .NET reference
 * back to this component. Unless local speech is used, it first fetches a speech token, then
 * starts the recorder. The script then calls the JSInvokable methods as speech is heard, as
 * silence counts down, or when a take is ready; those methods move _recorderState and raise events
 * to the parent. ManualSubmit and ResetRecorder do nothing until StartRecording has created a
 * recorder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Shared.API;
using Shared.API.Speech;
using SharedFrontend.Clients;
using MoreLinq;

namespace SharedFrontend.Components.Speech
{
    /// <summary>
    /// States the recorder passes through. NotStarted is the initial value, and ChangeAudioState
    /// sets the others as calls arrive.
    /// </summary>
    public enum AudioRecorderState
    {
        NotStarted,
        WaitingForSpeech,
        Recording,
        SilenceDetected,
        Submitting,
        AiSpeaking
    }
    
    public class SpeechToText : BaseComponent, IAsyncDisposable
    {
        [Inject] private ISpeechClient SpeechClient { get; set; } = null!;

        [Parameter] public bool ShowTag { get; set; } = true;
        
        [Parameter] public EventCallback OnStartedAudio { get; set; }
        [Parameter] public EventCallback<AudioCaptureViewModel> OnFinishedAudio { get; set; }
        [Parameter] public EventCallback<AudioRecorderState> OnAudioStateChange { get; set; }
        [Parameter] public EventCallback OnAutoPause { get; set; }

        [Parameter, EditorRequired] public required string SessionId { get; set; }
        [Parameter] public bool UseLocalSpeechService { get; set; } = false;
        [Parameter] public bool AutoSubmit { get; set; }
        [Parameter] public bool AutoSubmitToggled { get; set; } = false;
        [Parameter] public EventCallback OnAutoSubmitToggled { get; set; }
        /// <summary>
        /// Stays null until StartRecording, so every use checks it for null first.
        /// </summary>
        private IJSObjectReference _audioRecorder = null!;
        private IJSObjectReference? _module;
        private DotNetObjectReference<SpeechToText>? _dotNetReference;
        private string _id = Guid.NewGuid().ToString();
        private byte[] _audio = Array.Empty<byte>();
        /// <summary>
        /// Latest value pushed by the script through UpdateCountdown, passed on to the tag.
        /// </summary>
        private int _countdown;

        private AudioRecorderState _recorderState = AudioRecorderState.NotStarted;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // With ShowTag off, nothing renders, but state changes and events still go to the
            // parent.
            if(ShowTag)
            {
                __builder.OpenComponent<AiSpeechTag>(0);
                __builder.AddAttribute(1, "AudioState", _recorderState);
                __builder.AddAttribute(2, "Countdown", _countdown);
                __builder.AddAttribute(3, "AutoSubmit", AutoSubmit);
                __builder.CloseComponent();
            }
        }

        protected override void OnParametersSet()
        {
            // Each time parameters are set while this flag is true, the current AutoSubmit value
            // is sent to the recorder and OnAutoSubmitToggled is raised.
            if(AutoSubmitToggled)
            {
                ToggleAutoSubmit();
                OnAutoSubmitToggled.InvokeAsync();
            }
        }

        /// <summary>
        /// Imports the module once and caches it. Each call creates a new recorder object and hands
        /// the script a new reference back to this component; the previous take's recorder and
        /// reference are released first, so the old recorder can no longer call back.
        /// </summary>
        public async Task StartRecording(bool autoStop = false)
        {

            // The path points at the static content this library ships.
            _module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/SharedFrontend/scripts/speechtotext.js");

            if (_audioRecorder != null)
                await _audioRecorder.DisposeAsync();
            _dotNetReference?.Dispose();
            _audioRecorder = await _module.InvokeAsync<IJSObjectReference>(
                "createAudioRecorder",
                _dotNetReference = DotNetObjectReference.Create(this));

            try
            {
                // parent component needs to display the state
                await OnStartedAudio.InvokeAsync();
                if (_audioRecorder != null)
                {
                    string? authToken = null;
                    string? region = null;
                    // In local mode, the token and region go to the script as null. They also stay
                    // null when the token request fails, and recording still starts.
                    if(!UseLocalSpeechService)
                    {
                        ApiResponse<GenerateSpeechAuthTokenResponse> response = await SpeechClient.GetAuthToken(SessionId);
                        if (response.Success)
                        {
                            authToken = response.Response.Token;
                            region = response.Response.Region;
                        }
                    }

                    await _audioRecorder.InvokeVoidAsync("startRecording", new
                    {
                        autoStop,
                        useLocalSpeechService = UseLocalSpeechService,
                        authToken,
                        region
                    });
                    
                    // Set only after the script's start call returns. If an earlier step throws,
                    // the state is not changed; the error is logged and the finally block still
                    // re-renders.
                    await ChangeAudioState(AudioRecorderState.WaitingForSpeech);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("StartRecording Error: " + e.Message);
            }
            finally
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task ToggleAutoSubmit()
        {
            // Before the first StartRecording, there is no recorder, so only a re-render happens.
            if(_audioRecorder != null)
            {
                await _audioRecorder.InvokeVoidAsync("autoSubmitToggled", new
                {
                    autoSubmit = AutoSubmit,
                });
            }
            await InvokeAsync(StateHasChanged);
        }
        
        [JSInvokable]
        public async Task DetectedSpeech()
        {
            await ChangeAudioState(AudioRecorderState.Recording);

            await InvokeAsync(StateHasChanged);
        }

        [JSInvokable]
        public async Task SubmitRecordedData(AudioCaptureViewModel data)
        {
            Logger.LogInformation($"audio: {data.Audio.Length} bytes\")\nazure transcript: {data.AzureTranscript}\nlocal transcript: {data.LocalTranscript}");
            
            // Guards against a double submit. If the script submits and ManualSubmit follows, the
            // second call finds Submitting and is ignored. The state stays Submitting until
            // another state is set, such as WaitingForSpeech on the next StartRecording.
            if (_recorderState != AudioRecorderState.Submitting)
            {
                await ChangeAudioState(AudioRecorderState.Submitting);
                await OnFinishedAudio.InvokeAsync(data);

                await InvokeAsync(StateHasChanged);
            }
        }

        [JSInvokable]
        public async Task AutoPauseRecording()
        {
            await OnAutoPause.InvokeAsync();
        }

        public async Task ManualSubmit()
        {
            if (_audioRecorder != null)
            {
                // Pulls the current take from the script and sends it through the same guarded
                // path as a script-side submit.
                AudioCaptureViewModel data = await _audioRecorder.InvokeAsync<AudioCaptureViewModel>("getRecordingData");

                await SubmitRecordedData(data);
            }
        }

        public async Task ResetRecorder()
        {
            if (_audioRecorder != null)
            {
                // Leaves _recorderState as it is; the parent sees no state change from a reset.
                await _audioRecorder.InvokeVoidAsync("resetRecorder");
            }
        }

        private async Task ReplayAudio()
        {
            if (_audioRecorder != null)
            {
                // The returned data is discarded.
                await _audioRecorder.InvokeAsync<AudioCaptureViewModel>("replayAudio");
            }
        }

        [JSInvokable]
        public async Task UpdateCountdown(int countdown, bool silenceDetected)
        {
            _countdown = countdown;
            if (silenceDetected)
            {
                await ChangeAudioState(AudioRecorderState.SilenceDetected);
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task ChangeAudioState(AudioRecorderState state)
        {
            // The field is set before the parent is notified, so while OnFinishedAudio is awaited,
            // the guard in SubmitRecordedData already sees Submitting.
            _recorderState = state;
            await OnAudioStateChange.InvokeAsync(state);
        }

        /// <summary>
        /// Stops a take still listening, then releases the recorder, the reference the script
        /// calls back through, and the module.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // A null recorder means StartRecording never ran, so there is nothing to reset.
            if(_audioRecorder != null)
            {
                await _audioRecorder.InvokeVoidAsync("resetRecorder");
                await _audioRecorder.DisposeAsync();
            }
            _dotNetReference?.Dispose();
            if (_module != null)
            {
                await _module.DisposeAsync();
            }
        }
    }
}
