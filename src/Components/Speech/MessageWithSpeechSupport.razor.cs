/*
 * Shows one interview message as a card: it speaks the prompt aloud, types it out word by word,
 * and lists any answer options, then records the participant's spoken answer and turns it into a
 * reply. OnInitialized splits the text into words and prepares a 100 ms typing timer. On first
 * render, if speech is enabled, an audio player is created, the prompt is spoken and typing
 * starts. When playback ends, JavaScript calls FinishedReadingPrompt, which either moves past an
 * Info part or starts the SpeechToText recorder. The recorder reports its state and the finished
 * audio back through callbacks, and OnFinishedAudio maps the transcript to a reply sent through
 * OnReply. A pause modal driven by _isSessionPaused lets the participant resume or replay the
 * speech, or submit or delete the recording.
 */
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using OneOf;
using System.Timers;
using Shared.API.Participant.Session;
using Shared.API.Speech;
using Shared.Enums;
using Shared.Extensions;
using Shared.ViewModels;
using Shared.ViewModels.Message;
using SharedFrontend.Clients;
using SharedFrontend.Extensions;
using SharedFrontend.InternalAPI;
using static Shared.Extensions.SelectorsExtensions;
using static Shared.Extensions.Selectors.ParticipantSessionSelectors;

namespace SharedFrontend.Components.Speech;

/// <summary>
/// Implements IAsyncDisposable so the audio player can be stopped and released, and the typing
/// timer disposed, when the component is removed.
/// </summary>
public class MessageWithSpeechSupport : BaseComponent, IAsyncDisposable
{
    [Inject] private ILocalStorageService LocalStorage { get; set; } = null!;
    [Inject] private ISpeechClient SpeechClient { get; set; } = null!;

    [Parameter] [EditorRequired] public required MessageV2ViewModel Model { get; set; }

    [Parameter] [EditorRequired] public EventCallback<ReplyRequest> OnReply { get; set; }
    
    /// <summary>
    /// Read in OnParametersSet to refill the answer fields; when it is null the fields are set to
    /// empty values.
    /// </summary>
    [Parameter] [EditorRequired] public ReplyRequest? CachedReply { get; set; }
    
    [Parameter] [EditorRequired] public required string SessionId { get; set; }
    
    /// <summary>
    /// Raised by SetIsSessionPaused on every pause and resume, so the parent can track the pause
    /// state.
    /// </summary>
    [Parameter] public EventCallback<bool> IsSessionPausedChanged { get; set; }
    
    [Parameter] public bool HasError { get; set; }
    
    [Parameter] public string? AdditionalClasses { get; set; }
    
    /// <summary>
    /// When true, the prompt is spoken by the local speech service and the local transcript is
    /// used; otherwise stored audio or Azure synthesis is used, with the Azure transcript.
    /// </summary>
    [Parameter] public bool UseLocalSpeechService { get; set; }
    
    /// <summary>
    /// A question with no options expects free text. An Info part with no options is neither a text
    /// input nor a select input.
    /// </summary>
    private bool IsTextInput =>
        Model.ConversationPart.IsQuestion() && !Model.Options.Any();

    private bool IsSelectInput => Model.Options.Any();

    /// <summary>
    /// More than one choosable option means a multi-select with checkbox values and square icons; 0
    /// or 1 means a single radio value with circle icons.
    /// </summary>
    private bool IsSelectManyVariant =>
        Model.ChoosableOptions > 1;

    private string _textValue = "";
    private string[] _checkboxValues = [];
    private string _radioValue = "";
    private AudioPlayer? _audioPlayer;
    private SpeechToText? _speechToText;
    /// <summary>
    /// Only OnAudioStateChanged writes this, from recorder callbacks. Pause reads it to refuse
    /// pausing while a reply is Submitting, and IsRecording reads it.
    /// </summary>
    private AudioRecorderState _audioRecorderState;
    /// <summary>
    /// Set when a pause interrupts the AI's speech, so Restart replays the prompt instead of
    /// restarting the recording. Only ResumeAiSpeechFromBeginning clears it.
    /// </summary>
    private bool _aiSpeechIsPaused;
    private bool _aiIsSpeaking;
    /// <summary>
    /// Reloaded from local storage after every render and passed to each StartRecording call.
    /// </summary>
    private bool _autoSubmit;
    /// <summary>
    /// Set true when the participant flips the switch and passed to SpeechToText. It is cleared
    /// when SpeechToText raises OnAutoSubmitToggled.
    /// </summary>
    private bool _autoSubmitToggled;
    private bool _isSessionPaused;
    /// <summary>
    /// _displayedText grows by one word from _words per timer tick, and _wordIndex is the next word
    /// to append.
    /// </summary>
    private string _displayedText = "";
    private List<string> _words = [];
    private System.Timers.Timer? _typingTimer;
    private int _wordIndex;
    /// <summary>
    /// Guards SubmitAndContinue against a second click while ManualSubmit is still awaited.
    /// </summary>
    private bool _isSubmitting;

    /// <summary>
    /// Info parts can always be sent. For other parts at least one answer field must be filled;
    /// _radioValue.Any() checks the string for characters, so "" fails and "a" passes.
    /// </summary>
    private bool CanParticipantSendReply =>
        Model.ConversationPart == ConversationPart.Info ||
        _checkboxValues.Any() ||
        _radioValue.Any() ||
        !string.IsNullOrWhiteSpace(_textValue);

    /// <summary>
    /// While the answer is being spoken or the silence after it is counted down, the pause dialog
    /// offers submit or delete and the send button is enabled.
    /// </summary>
    private bool IsRecording => _audioRecorderState is AudioRecorderState.Recording or AudioRecorderState.SilenceDetected;

    private string ReplyTooltip =>
        Model.ConversationPart == ConversationPart.Info ? "Continue" : "Send message";

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches render frames by
    /// sequence. Any new frame needs a new number, not a reused one. The pause modal is built first
    /// and the message card after it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AntDesign.Modal>(0);
        // The modal is shown only while _isSessionPaused is true, and it cannot be closed with an
        // X, so leaving it goes through one of its buttons.
        builder.AddAttribute(1, "Visible", _isSessionPaused);
        builder.AddAttribute(2, "Closable", false);
        builder.AddAttribute(3, "Footer", (OneOf<string, RenderFragment>?)null);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(modalBuilder =>
        {
            modalBuilder.OpenElement(5, "div");
            modalBuilder.AddAttribute(6, "class", "flex gap-3");
            modalBuilder.OpenElement(7, "div");
            modalBuilder.OpenComponent<Icon>(8);
            modalBuilder.AddAttribute(9, "Name", "circle-exclamation");
            modalBuilder.AddAttribute(10, "AdditionalClasses", "cr-text-warning");
            modalBuilder.CloseComponent();
            modalBuilder.CloseElement();
            modalBuilder.OpenElement(11, "div");
            modalBuilder.AddAttribute(12, "class", "space-y-4");
            modalBuilder.AddMarkupContent(13, "<span class=\"font-semibold text-md\">Interview is Paused</span>\n            ");
            modalBuilder.AddContent(14, RenderPauseModalText(IsRecording));
            modalBuilder.CloseElement();
            modalBuilder.CloseElement();

            modalBuilder.OpenElement(15, "div");
            modalBuilder.AddAttribute(16, "class", "flex justify-end mt-4 gap-2");
            // While an answer is being recorded, the participant may delete it or submit it.
            // Otherwise only Resume is offered.
            if (IsRecording)
            {
                modalBuilder.OpenComponent<AntDesign.Button>(17);
                // Delete Answer calls Restart; with no AI speech paused, that starts a fresh
                // recording.
                modalBuilder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Restart));
                modalBuilder.AddAttribute(19, "Danger", true);
                modalBuilder.AddAttribute(20, "Ghost", true);
                modalBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(22, "Delete Answer")));
                modalBuilder.CloseComponent();

                modalBuilder.OpenComponent<AntDesign.Button>(23);
                modalBuilder.AddAttribute(24, "Type", "primary");
                modalBuilder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAndContinue));
                modalBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(27, "Submit and Resume")));
                modalBuilder.CloseComponent();
            }
            else
            {
                modalBuilder.OpenComponent<AntDesign.Button>(28);
                modalBuilder.AddAttribute(29, "Type", "primary");
                modalBuilder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Restart));
                modalBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(32, "Resume")));
                modalBuilder.CloseComponent();
            }
            modalBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FullWidthMessageCard>(33);
        builder.AddAttribute(34, "HasError", HasError);
        // Each card carries a class derived from its message id, plus any extra classes from the
        // parent.
        builder.AddAttribute(35, "AdditionalClasses", MessageId(Model.MessageV2Id).ToClassName() + " " + AdditionalClasses);
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenElement(37, "div");
            cardBuilder.AddAttribute(38, "class", "w-full");
            cardBuilder.OpenElement(39, "div");
            cardBuilder.AddAttribute(40, "class", "flex flex-col gap-y-3");

            // While the AI is speaking, this tag is shown and the recorder's own tag is hidden
            // through ShowTag below, so only one status tag appears.
            if (_aiIsSpeaking)
            {
                cardBuilder.OpenComponent<AiSpeechTag>(41);
                cardBuilder.AddAttribute(42, "AudioState", AudioRecorderState.AiSpeaking);
                cardBuilder.CloseComponent();
            }

            if (Model.MessagePromptType == PromptType.Image)
            {
                cardBuilder.OpenComponent<AntDesign.Image>(43);
                cardBuilder.AddAttribute(44, "Width", "240px");
                cardBuilder.AddAttribute(45, "Src", Model.MediaUrl);
                cardBuilder.AddAttribute(46, "Alt", "An image that the researcher would like you to see");
                cardBuilder.CloseComponent();
            }

            cardBuilder.OpenElement(47, "div");
            cardBuilder.AddAttribute(48, "class", "flex flex-col gap-2");
            cardBuilder.OpenElement(49, "div");
            cardBuilder.AddAttribute(50, "class", "flex flex-col gap-y-2");
            cardBuilder.OpenComponent<MessageTextElement>(51);
            cardBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(b =>
                b.AddContent(53, Model.TextToSpeechSetting == TextToSpeechSetting.Disabled ? Model.Text : _displayedText)));
            cardBuilder.CloseComponent();

            if (IsSelectInput)
            {
                cardBuilder.OpenElement(54, "ul");
                // The options are display-only, with a not-allowed cursor, because the answer is
                // chosen by voice and mapped to options in OnFinishedAudio.
                cardBuilder.AddAttribute(55, "class", "flex flex-col gap-y-1 cursor-not-allowed");
                foreach (var o in Model.Options)
                {
                    cardBuilder.OpenElement(56, "li");
                    cardBuilder.AddAttribute(57, "class", "flex items-baseline gap-x-2 text-sm");
                    // Keying each item by OptionId lets the diff keep list items matched to their
                    // options if the list changes.
                    cardBuilder.SetKey(o.OptionId);
                    cardBuilder.OpenComponent<Icon>(58);
                    cardBuilder.AddAttribute(59, "Name", IsSelectManyVariant ? "square" : "circle");
                    cardBuilder.AddAttribute(60, "Size", "xs");
                    cardBuilder.AddAttribute(61, "Package", "fas");
                    cardBuilder.AddAttribute(62, "AdditionalClasses", "cr-text-quaternary");
                    cardBuilder.CloseComponent();
                    cardBuilder.AddMarkupContent(63, "\n                                    ");
                    cardBuilder.AddContent(64, o.Text ?? "");
                    cardBuilder.CloseElement();
                }
                cardBuilder.CloseElement();
            }
            cardBuilder.CloseElement();

            cardBuilder.OpenElement(65, "div");
            cardBuilder.AddAttribute(66, "class", "flex justify-center");
            cardBuilder.OpenComponent<SpeechToText>(67);
            cardBuilder.AddAttribute(68, "OnStartedAudio", EventCallback.Factory.Create(this, OnStartAudio));
            cardBuilder.AddAttribute(69, "OnFinishedAudio", EventCallback.Factory.Create<AudioCaptureViewModel>(this, OnFinishedAudio));
            cardBuilder.AddAttribute(70, "UseLocalSpeechService", UseLocalSpeechService);
            cardBuilder.AddAttribute(71, "OnAudioStateChange", EventCallback.Factory.Create<AudioRecorderState>(this, OnAudioStateChanged));
            cardBuilder.AddAttribute(72, "OnAutoPause", EventCallback.Factory.Create(this, Pause));
            cardBuilder.AddAttribute(73, "SessionId", SessionId);
            cardBuilder.AddAttribute(74, "ShowTag", !_aiIsSpeaking);
            cardBuilder.AddAttribute(75, "AutoSubmit", _autoSubmit);
            cardBuilder.AddAttribute(76, "AutoSubmitToggled", _autoSubmitToggled);
            cardBuilder.AddAttribute(77, "OnAutoSubmitToggled", EventCallback.Factory.Create(this, OnAutoSubmitToggled));
            // Captures the recorder instance into _speechToText during render, so it is set by the
            // time OnAfterRenderAsync and the handlers below call into it.
            cardBuilder.AddComponentReferenceCapture(78, value => _speechToText = (SpeechToText)value);
            cardBuilder.CloseComponent();
            cardBuilder.CloseElement();

            // Info parts get no auto-submit switch or send button, because they advance by
            // themselves after being read or shown.
            if (Model.ConversationPart != ConversationPart.Info)
            {
                cardBuilder.OpenElement(79, "div");
                cardBuilder.AddAttribute(80, "class", "flex justify-end gap-x-2 items-center ");
                cardBuilder.AddMarkupContent(81, "<span>Auto-Submit</span>\n                        ");
                cardBuilder.OpenComponent<AntDesign.Switch>(82);
                cardBuilder.AddAttribute(83, "Checked", _autoSubmit);
                cardBuilder.AddAttribute(84, "CheckedChildren", "On");
                cardBuilder.AddAttribute(85, "UnCheckedChildren", "Off");
                // The switch value is persisted through HandleAutoSubmitToggle before the local
                // flags change.
                cardBuilder.AddAttribute(86, "OnChange", EventCallback.Factory.Create<bool>(this, async value => await HandleAutoSubmitToggle(value)));
                cardBuilder.CloseComponent();
                cardBuilder.AddMarkupContent(87, "\n                        ");
                cardBuilder.OpenComponent<AntDesign.Button>(88);
                cardBuilder.AddAttribute(89, "Type", "primary");
                // The send button is enabled only while recording or counting down silence,
                // matching the pause modal's submit option.
                cardBuilder.AddAttribute(90, "Disabled", !IsRecording);
                cardBuilder.AddAttribute(91, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleManualSubmission));
                cardBuilder.AddAttribute(92, "Class", "sm:self-end ml-6 pp-10 " + ".survey-action-button".ToClassName());
                cardBuilder.AddAttribute(93, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenComponent<Icon>(94);
                    b.AddAttribute(95, "Name", "arrow-right");
                    b.CloseComponent();
                }));
                cardBuilder.CloseComponent();
                cardBuilder.CloseElement();
            }

            cardBuilder.CloseElement();
            cardBuilder.CloseElement();
            cardBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Splitting on spaces drops empty entries, so "Tell  me more" gives 3 words. The 100 ms timer
    /// with AutoReset fires repeatedly once started, so 3 words take about 300 ms to appear.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        _words = Model.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        _typingTimer = new System.Timers.Timer(100);
        _typingTimer.Elapsed += OnTimedEvent;
        _typingTimer.AutoReset = true;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Auto-submit is re-read after every render, not only the first, so the value passed to
        // StartRecording reflects stored changes.
        _autoSubmit = await IsAutoSubmit();
        
        if (firstRender)
        {
            if(Model.TextToSpeechSetting != TextToSpeechSetting.Disabled)
            {
                // The DotNetObjectReference lets the player's JavaScript call
                // FinishedReadingPrompt by name when playback ends.
                _audioPlayer = await JS.CreateAudioPlayer(new AudioPlayerOptions<MessageWithSpeechSupport>()
                {
                    DotnetHelper = DotNetObjectReference.Create(this),
                    EndCallback = nameof(FinishedReadingPrompt)
                });
                
                // Typing starts after ReadPrompt's await returns, so the text begins appearing
                // alongside the speech.
                await ReadPrompt(GeneratePromptTextForSpeech());
                _typingTimer?.Start();
            } else if (Model.ConversationPart == ConversationPart.Info)
            {
                // With speech disabled, an Info part has nothing to wait for, so it is replied to
                // at once.
                await HandleReply();
            } else
            {
                // With speech disabled and an answer expected, recording starts immediately
                // instead of after playback.
                await _speechToText!.StartRecording(_autoSubmit);
            }
        }
    }

    /// <summary>
    /// Uses false when the key is absent. If local storage throws, the error is logged and the
    /// current _autoSubmit value is returned unchanged.
    /// </summary>
    private async Task<bool> IsAutoSubmit()
    {
        try
        {
            _autoSubmit = await LocalStorage.GetItemOrDefaultAsync("autoSubmitForSpeechFeature", false);
        }
        catch (Exception ex)
        {
            Logger.LogError($"Could not get auto-submit value from local storage: {ex}");
        }

        return _autoSubmit;
    }

    /// <summary>
    /// Runs on each parameter update and refills the answer fields from CachedReply. Multi-select
    /// copies all choices, single-select takes the first choice or "", and text inputs take the
    /// text or "".
    /// </summary>
    protected override void OnParametersSet()
    {
        if (IsSelectInput)
        {
            if (IsSelectManyVariant)
            {
                _checkboxValues = CachedReply?.Choices.ToArray() ?? [];
            }
            else
            {
                _radioValue = CachedReply?.Choices.FirstOrDefault() ?? "";
            }
        }
        else
        {
            _textValue = CachedReply?.Text ?? "";
        }
    }
    
    /// <summary>
    /// Triggered by the recorder's OnAutoPause and also callable from outside. It does nothing
    /// while a reply is Submitting. Otherwise it marks the session paused, then stops AI speech and
    /// flags it for replay, or resets the recorder if the AI was not speaking.
    /// </summary>
    public async Task Pause()
    {
        if (_audioRecorderState == AudioRecorderState.Submitting)
        {
            return;
        }
        
        await SetIsSessionPaused(true);
        
        if (_aiIsSpeaking)
        {
            if(_audioPlayer != null)
            {
                await _audioPlayer.StopSpeaking();
            }

            _aiSpeechIsPaused = true;
        } else
        {
            await _speechToText!.ResetRecorder();
        }
        
        // InvokeAsync re-renders on the renderer's context so the modal appears even when Pause is
        // called from outside a UI event.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Updates the modal's visibility field before notifying the parent, so both see the same
    /// value.
    /// </summary>
    private async Task SetIsSessionPaused(bool value)
    {
        _isSessionPaused = value;
        
        await IsSessionPausedChanged.InvokeAsync(value);
    }

    /// <summary>
    /// Tries to replay the player's existing audio first. If there is no player or the replay
    /// returns false, the prompt text is synthesized again through Azure.
    /// </summary>
    private async Task ResumeAiSpeechFromBeginning()
    {
        var isResumingFromBeginning = false;

        if(_audioPlayer != null)
        {
            isResumingFromBeginning = await _audioPlayer.ResumeSpeakingFromBeginning();
        }

        if (!isResumingFromBeginning)
        {
            await GetSpeakTextFromAzureWithAuth(GeneratePromptTextForSpeech());
        }

        _aiSpeechIsPaused = false;
    }

    private async Task RestartRecording()
    {
        await _speechToText!.StartRecording(_autoSubmit);
    }
    
    /// <summary>
    /// The Elapsed handler runs on a timer thread, so InvokeAsync marshals the re-render. Each tick
    /// appends one word and a space; for ["Hi","there"], ticks give "Hi ", then "Hi there ", and
    /// the third tick stops the timer.
    /// </summary>
    private async void OnTimedEvent(object? source, ElapsedEventArgs e)
    {
        try
        {
            if (_wordIndex < _words.Count)
            {
                _displayedText += _words[_wordIndex] + " ";
                _wordIndex++;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                _typingTimer?.Stop();
            }
        }
        // This try-catch is needed because after we navigate to a new page, this
        // timer Elapsed event handler still tries to execute, which throws an error.
        catch
        {
            // Empty catch block intentionally swallows an exception.
        }
    }

    /// <summary>
    /// Sends nothing when CanParticipantSendReply is false.
    /// </summary>
    private async Task HandleReply()
    {
        if (CanParticipantSendReply)
        {
            await OnReply.InvokeAsync(GetReplyRequest());
        }
    }

    /// <summary>
    /// With options, Choices is the checkbox list or a one-item list holding _radioValue, which may
    /// be "". Without options, non-Info parts send _textValue. Info parts send only the previous
    /// message id.
    /// </summary>
    private ReplyRequest GetReplyRequest()
    {
        var request = new ReplyRequest
        {
            PreviousMessageId = Model.MessageV2Id
        };

        if (Model.Options.Any())
        {
            request.Choices = IsSelectManyVariant
                ? _checkboxValues.ToList()
                : [_radioValue];
        }
        else if (Model.ConversationPart != ConversationPart.Info)
        {
            request.Text = _textValue;
        }

        return request;
    }
    
    /// <summary>
    /// Does nothing when no player exists, which is the case when speech is disabled. _aiIsSpeaking
    /// is set before playback and cleared in FinishedReadingPrompt.
    /// </summary>
    private async Task ReadPrompt(string textToSpeak)
    {
        if(_audioPlayer != null)
        {
            _aiIsSpeaking = true;
            
            if (UseLocalSpeechService)
            {
                await _audioPlayer.SpeakTextUsingLocalSpeechService(textToSpeak);
            } else
            {
                var getAudioFileResponse = await SpeechClient.GetMessageAudioFile(SessionId, new GetMessageAudioFileRequest()
                {
                    MessageV2Id = Model.MessageV2Id
                });
        
                // Audio stored by FinishedReadingPrompt is reused here. Azure synthesis runs only
                // when the lookup fails or returns no bytes.
                if (getAudioFileResponse.Success && getAudioFileResponse.Response.AudioData.Any())
                {
                    Logger.LogInformation($"Found existing Audio...");
                    
                    await _audioPlayer.SpeakTextFromAudioData(getAudioFileResponse.Response.AudioData);
                } else
                {
                    await GetSpeakTextFromAzureWithAuth(textToSpeak);
                }
            }

            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Fetches a token and region for the session and speaks only if that call succeeds and a
    /// player exists.
    /// </summary>
    private async Task GetSpeakTextFromAzureWithAuth(string textToSpeak)
    {
        var getSpeechConfigResponse = await SpeechClient.GetAuthToken(SessionId);
        if(getSpeechConfigResponse.Success && _audioPlayer != null)
        {
            await _audioPlayer.SpeakTextFromAzure(textToSpeak, getSpeechConfigResponse.Response.Token, getSpeechConfigResponse.Response.Region);
        }
    }

    /// <summary>
    /// Called from JavaScript when playback ends. Non-empty audio bytes are saved so later readings
    /// of this message find them in ReadPrompt. Then the component either advances past an Info
    /// part or starts recording with the current auto-submit setting.
    /// </summary>
    [JSInvokable]
    public async Task FinishedReadingPrompt(byte[] audioData)
    {
        _aiIsSpeaking = false;
        await InvokeAsync(StateHasChanged);
        
        if (audioData.Length > 0)
        {
            await CallAPI(async () => await SpeechClient.SaveMessageAudioData(SessionId,
                new SaveMessageAudioDataRequest
                {
                    SessionId = SessionId,
                    MessageV2Id = Model.MessageV2Id,
                    AudioData = audioData
                }), true);
        }

        if (Model.ConversationPart == ConversationPart.Info)
        {
            Logger.LogInformation($"Finished reading Instructions...");
            Logger.LogInformation($"Going to next question...");
            await HandleReply();
        }
        else
        {
            await _speechToText!.StartRecording(_autoSubmit);
        }
        
        await InvokeAsync(StateHasChanged);
    }
    
    /// <summary>
    /// For select inputs, unless the setting is OnlyMessageText, the options are appended as a
    /// numbered list. For "Pick a color" with multi-select options Red and Blue, the result is
    /// "Pick a color\nSelect all that apply:\n1: Red\n2: Blue\n".
    /// </summary>
    private string GeneratePromptTextForSpeech()
    {
        var text = Model.Text;

        if (IsTextInput)
        {
            return text;
        }

        if (IsSelectInput && Model.TextToSpeechSetting != TextToSpeechSetting.OnlyMessageText)
        {
            if (IsSelectManyVariant)
            {
                text += "\nSelect all that apply:\n";
            }

            var number = 1;
            foreach (var o in Model.Options)
            {
                text += $"{number}: {o.Text}\n";
                number++;
            }

            return text;
        }

        return text;
    }
    
    private void OnStartAudio()
    {
        Logger.LogDebug("start recording");
    }
    
    /// <summary>
    /// With options, the server maps the transcript to choices and their keys fill the selection:
    /// all keys for multi-select, the first key for single-select. A failed or empty result shows a
    /// notice and restarts recording without sending a reply.
    /// </summary>
    private async Task OnFinishedAudio(AudioCaptureViewModel model)
    {
        var transcript = UseLocalSpeechService ? model.LocalTranscript : model.AzureTranscript;
        if (Model.Options.Any())
        {
            var response = await CallAPI(() => SpeechClient.GenerateAnswerFromPrompt(SessionId,
                new GenerateAnswerFromPromptRequest
                {
                    MessageV2Id = Model.MessageV2Id,
                    UserResponse = transcript ?? string.Empty
                }), false);

            if (response is { Success: true } && response.Response?.Choices != null && response.Response.Choices.Any())
            {
                if (IsSelectManyVariant)
                {
                    _checkboxValues = response.Response.Choices.Keys.ToArray();
                }
                else
                {
                    _radioValue = response.Response.Choices.Keys.FirstOrDefault() ?? "";
                }
            }
            else
            {
                NotificationService.Error(new NotificationConfig
                {
                    Message = "Sorry, we didn't get that. Please try again.",
                    Placement = NotificationPlacement.BottomRight
                });

                await RestartRecording();
                return;
            }
        }

        var messageRequest = GetReplyRequest();

        // For any message without options, including Info parts, the transcript replaces whatever
        // GetReplyRequest set as Text.
        if (!IsSelectInput)
        {
            messageRequest.Text = transcript;
        }

        // The recorded audio and its MIME type go with every reply sent from here.
        messageRequest.AudioData = new AudioDataViewModel
        {
            Bytes = model.Audio,
            MimeType = model.MimeType
        };

        await OnReply.InvokeAsync(messageRequest);
    }
    
    /// <summary>
    /// Because the callback is created with this component as receiver, Blazor re-renders after it,
    /// so IsRecording-driven buttons update.
    /// </summary>
    private void OnAudioStateChanged(AudioRecorderState state)
    {
        _audioRecorderState = state;
    }

    /// <summary>
    /// Receives IsRecording. True gives the submit-or-delete instructions; false gives the
    /// resume-only text.
    /// </summary>
    private RenderFragment RenderPauseModalText(bool isSubmitting)
    {
        if (isSubmitting)
        {
            return builder => builder.AddMarkupContent(0,
                "<p>Click <span class=\"font-semibold\">Submit and Resume</span> to submit your answer and continue the interview, or click <span class=\"font-semibold\">Delete Answer</span> to restart your answer.</p>");
        }

        return builder => builder.AddMarkupContent(0,
            "<p>Click <span class=\"font-semibold\">Resume</span> to continue the interview.</p>");
    }

    /// <summary>
    /// Shared by Resume and Delete Answer. It replays the AI's speech if a pause interrupted it,
    /// otherwise it starts a new recording, and only then clears the pause.
    /// </summary>
    private async Task Restart()
    {
        if (_aiSpeechIsPaused)
        {
            await ResumeAiSpeechFromBeginning();
        }
        else
        {
            await RestartRecording();
        }

        await SetIsSessionPaused(false);
    }

    /// <summary>
    /// The send button resets the recorder before running the same submit path as the modal's
    /// Submit and Resume.
    /// </summary>
    private async Task HandleManualSubmission()
    {
        await _speechToText!.ResetRecorder();
        await SubmitAndContinue();
    }

    private async Task SubmitAndContinue()
    {
        if (!_isSubmitting)
        {
            _isSubmitting = true;
            await _speechToText!.ManualSubmit();
            await SetIsSessionPaused(false);
            _isSubmitting = false;
        }
    }

    /// <summary>
    /// The local flags change only after the storage write succeeds. On failure, the error is
    /// logged and auto-submit keeps its previous value.
    /// </summary>
    private async Task HandleAutoSubmitToggle(bool value)
    {
        try
        {
            await LocalStorage.SetItemAsync("autoSubmitForSpeechFeature", value);
            _autoSubmit = value;
            _autoSubmitToggled = true;
        }
        catch (Exception ex)
        {
            Logger.LogError($"Could not set auto-submit value in local storage: {ex}");
        }
    }

    /// <summary>
    /// Raised by SpeechToText to acknowledge the toggle, so the next render passes false again.
    /// </summary>
    private void OnAutoSubmitToggled()
    {
        _autoSubmitToggled = false;
    }

    /// <summary>
    /// Stops playback before disposing the player. A tick already queued can still reach
    /// OnTimedEvent after the timer is disposed, and its catch absorbs that.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_audioPlayer != null)
        {
            await _audioPlayer.StopSpeaking();
            await _audioPlayer.DisposeAsync();
        }

        _typingTimer?.Dispose();
    }
}
