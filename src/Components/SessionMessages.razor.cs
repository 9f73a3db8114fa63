/*
 * Renders an interview conversation as a column of message bubbles and treats the last message
 * specially. Instead of a read-only bubble, that message can become an interactive reply box:
 * either a speech-enabled one or a text one with reply and clarify buttons. Earlier messages go
 * through RenderMessage, which swaps any message flagged as end-of-interview for a success alert.
 * While a system reply is loading, a loading bubble follows with the streamed partial text, and
 * EndContent is placed last. Reply, clarify and pause events from the input components go straight
 * to the parent's callbacks.
 */
using Microsoft.AspNetCore.Components;
using Shared.API.Participant.Session;
using Shared.Enums;
using Shared.Extensions;
using Shared.Extensions.Selectors;
using Shared.ViewModels.Message;
using SharedFrontend.Components.Speech;
using System.Text;

namespace SharedFrontend.Components;

public class SessionMessages : BaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex flex-col gap-y-1 scroll-smooth");
        // Stops one short of the end, because the last message is rendered below by one of three
        // paths.
        for (var i = 0; i < Messages.Count - 1; i++)
        {
            __builder.AddContent(2, RenderMessage(Messages[i], i));
        }
        var lastMessage = Messages[Messages.Count - 1];
        // && binds tighter than ||. The last message gets an input when it is a system message,
        // nothing is loading and DisplayLastWithInput is set. It also gets one, regardless of
        // those conditions, when its text contains the end-of-interview phrase that
        // RenderContentFilteredAlert also uses.
        if (lastMessage.Sender == Sender.System && !SystemMessageLoading && DisplayLastWithInput || lastMessage.Text.Contains("Thanks, we've gathered the insights we needed! Moving on to the next part of the interview."))
        {
            // Speech mode swaps the text input for MessageWithSpeechSupport, which receives
            // SessionId and the speech-service choice instead of the error, regeneration and
            // button flags.
            if (SpeechModeEnabled)
            {
                __builder.OpenComponent<SharedFrontend.Components.Speech.MessageWithSpeechSupport>(3);
                __builder.AddAttribute(4, "Model", lastMessage);
                __builder.AddAttribute(5, "AdditionalClasses", GetMessageClass(lastMessage, Messages.Count - 1));
                __builder.AddAttribute(6, "SessionId", SessionId);
                __builder.AddAttribute(7, "OnReply", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Shared.API.Participant.Session.ReplyRequest>(this, OnReply));
                __builder.AddAttribute(8, "CachedReply", CachedReply);
                __builder.AddAttribute(9, "UseLocalSpeechService", UseLocalSpeechService);
                __builder.AddAttribute(10, "IsSessionPausedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, IsSessionPausedChanged));
                // Stores the rendered instance in MessageWithSpeechSupport so callers can reach
                // it; the property stays unset until this branch has rendered.
                __builder.AddComponentReferenceCapture(11, __value => { MessageWithSpeechSupport = (SharedFrontend.Components.Speech.MessageWithSpeechSupport)__value; }
                );
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<MessageWithInput>(12);
                __builder.AddAttribute(13, "Model", lastMessage);
                __builder.AddAttribute(14, "AdditionalClasses", GetMessageClass(lastMessage, Messages.Count - 1));
                __builder.AddAttribute(15, "OnReply", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Shared.API.Participant.Session.ReplyRequest>(this, OnReply));
                __builder.AddAttribute(16, "OnClarify", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Shared.API.Participant.Session.ClarifyRequest>(this, OnClarify));
                __builder.AddAttribute(17, "CachedReply", CachedReply);
                __builder.AddAttribute(18, "CachedClarify", CachedClarify);
                __builder.AddAttribute(19, "HasError", HasError);
                __builder.AddAttribute(20, "NeedsRegeneration", NeedsRegeneration);
                // Input is locked for simulated responses and while the initial prompt is being
                // edited.
                __builder.AddAttribute(21, "DisableInput", ResponseMode == "Simulated" || IsEditedInitialPrompt);
                // Once the interview has left NotStarted, the reply button is hidden unless a
                // RedirectUrl exists. For example, Completed with a null RedirectUrl hides it, and
                // Completed with a URL shows it.
                __builder.AddAttribute(22, "HideReplyButton", InterviewStatus != InterviewStatus.NotStarted && RedirectUrl is null);
                // Any ResponseMode value, not only Simulated, hides the clarify button.
                __builder.AddAttribute(23, "HideClarifyButton", ResponseMode != null);
                __builder.AddAttribute(24, "AutoFocus", AutoFocusInput);
                __builder.CloseComponent();
            }
        }
        else
            __builder.AddContent(25, RenderMessage(lastMessage, Messages.Count - 1));
        if (SystemMessageLoading)
        {
            __builder.OpenComponent<SharedFrontend.Components.LoadingMessage>(26);
            // In speech mode the partial text is left empty; otherwise ToString takes a snapshot
            // of the builder as it stands at this render.
            __builder.AddAttribute(27, "PartialText", SpeechModeEnabled ? string.Empty : IncomingMessageText.ToString());
            __builder.AddAttribute(28, "HasError", HasError);
            __builder.AddAttribute(29, "NeedsRegeneration", NeedsRegeneration);
            // Checks the same last message that the branch above handled.
            __builder.AddAttribute(30, "IsResearcher", Messages.Last().Sender == Sender.System && ResponseMode == "Simulated");
            __builder.CloseComponent();
        }
        __builder.AddContent(31, EndContent);
        __builder.CloseElement();
    }

    /// <summary>
    /// Must hold at least one message, because the render reads the last element directly.
    /// </summary>
    [Parameter]
    public required List<MessageV2ViewModel> Messages { get; set; } = default;

    [Parameter, EditorRequired]
    public EventCallback<ReplyRequest> OnReply { get; set; } = default;

    [Parameter, EditorRequired]
    public EventCallback<ClarifyRequest> OnClarify { get; set; } = default;

    [Parameter]
    public ReplyRequest? CachedReply { get; set; } = default;

    [Parameter]
    public ClarifyRequest? CachedClarify { get; set; } = default;

    [Parameter]
    public bool HasError { get; set; } = default;

    [Parameter]
    public bool NeedsRegeneration { get; set; } = default;

    [Parameter]
    public bool SystemMessageLoading { get; set; } = default;

    [Parameter]
    public InterviewStatus InterviewStatus { get; set; } = default;

    [Parameter]
    public required StringBuilder IncomingMessageText { get; set; } = default;

    [Parameter]
    public string? RedirectUrl { get; set; } = default;

    [Parameter]
    public required SystemInterviewMode SystemInterviewMode { get; set; } = default;

    /// <summary>
    /// Defaults to true, so the last system message gets an input unless the parent opts out.
    /// </summary>
    [Parameter]
    public bool DisplayLastWithInput { get; set; } = true;

    [Parameter]
    public bool IsEditedInitialPrompt { get; set; } = default;

    [Parameter]
    public string? ResponseMode { get; set; } = default;

    [Parameter]
    public string SessionId { get; set; } = string.Empty;

    [Parameter]
    public RenderFragment? EndContent { get; set; } = default;

    /// <summary>
    /// Focuses the input only at the very start of a live session, when there is no ResponseMode
    /// and exactly one message.
    /// </summary>
    private bool AutoFocusInput => ResponseMode == null && Messages.Count == 1;

    [Parameter]
    public bool SpeechModeEnabled { get; set; } = default;

    [Parameter]
    public bool UseLocalSpeechService { get; set; } = default;

    [Parameter]
    public EventCallback<bool> IsSessionPausedChanged { get; set; } = default;

    public SharedFrontend.Components.Speech.MessageWithSpeechSupport MessageWithSpeechSupport { get; private set; } = default!;

    /// <summary>
    /// Prefixes the id with an underscore, so an id of 42 gives "_42".
    /// </summary>
    private static string GetMessageScrollClass(MessageV2ViewModel message) => $"_{message.MessageV2Id}";
    /// <summary>
    /// Joins the scroll class with the id-based and index-based selector classes, space-separated,
    /// so each bubble can be found either by id or by position.
    /// </summary>
    private static string GetMessageClass(MessageV2ViewModel message, int index) => $"{GetMessageScrollClass(message)} {ParticipantSessionSelectors.MessageId(message.MessageV2Id).ToClassName()} {ParticipantSessionSelectors.MessageIndex(index).ToClassName()}";

    /// <summary>
    /// A flagged end-of-interview message is replaced entirely by the alert, so its own text is
    /// never shown.
    /// </summary>
    private RenderFragment RenderMessage(MessageV2ViewModel message, int index)
    {
        if (message.IsEndOfInterviewFoundMessage)
        {
            return RenderContentFilteredAlert();
        }

        return (__builder2) =>
        {
            __builder2.OpenComponent<Message>(32);
            __builder2.AddAttribute(33, "Model", message);
            __builder2.AddAttribute(34, "AdditionalClasses", GetMessageClass(message, index));
            __builder2.AddAttribute(35, "SystemInterviewMode", SystemInterviewMode);
            // Neighbouring messages are looked up by index, so the index passed in must match the
            // message's position in Messages.
            __builder2.AddAttribute(36, "PreviousSystemMessage", Messages.GetPreviousSystemMessage(index));
            __builder2.AddAttribute(37, "NextMessage", Messages.GetNextMessage(index));
            __builder2.AddAttribute(38, "ShowTail", Messages.ShowTailForMessage(message, index, AppType.Participant, SystemMessageLoading));
            // Keying by id lets the diff match each Message component to the same message when the
            // list changes, rather than matching by position.
            __builder2.SetKey(message.MessageV2Id);
            __builder2.CloseComponent();
        };
    }

    /// <summary>
    /// Shows the same phrase that the last-message check searches for in the text.
    /// </summary>
    private RenderFragment RenderContentFilteredAlert()
    => (__builder2) =>
    {
        __builder2.OpenComponent<AntDesign.Alert>(39);
        __builder2.AddAttribute(40, "Class", "max-w-[calc(100%-48px)] sm:max-w-[70%]");
        __builder2.AddAttribute(41, "Description", "Thanks, we've gathered the insights we needed! Moving on to the next part of the interview.");
        __builder2.AddAttribute(42, "Type", "success");
        __builder2.AddAttribute(43, "ShowIcon", true);
        __builder2.CloseComponent();
    };
}
