/*
 * Shows the speech recorder's current status to the user. While submitting, it shows only a
 * centered typing indicator. In other states it asks GetUiInformation for icon classes, message
 * text and alert type, then draws an alert holding an icon and the text. States without text,
 * which are the ones the switch does not list, render nothing.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components.Speech;

public class AiSpeechTag : ComponentBase
{
    [Parameter]
    public AudioRecorderState AudioState { get; set; }
    
    [Parameter]
    public int? Countdown { get; set; }
    
    [Parameter]
    public bool AutoSubmit { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var uiInformation = GetUiInformation();
        // Submitting returns early, so the alert below is never drawn in that state, even though
        // its UI information was already computed.
        if (AudioState == AudioRecorderState.Submitting)
        {
            builder.OpenComponent<TypingIndicator>(0);
            builder.AddAttribute(1, "AdditionalClasses", "justify-center");
            builder.CloseComponent();
            return;
        }

        // Only the default switch arm gives null text, and that leaves the component empty.
        if (uiInformation.Text != null)
        {
            builder.OpenComponent<Alert>(2);
            builder.AddAttribute(3, "Type", uiInformation.Type);
            builder.AddAttribute(4, "Class", "w-full");
            builder.AddAttribute(5, "MessageTemplate", (RenderFragment)(messageBuilder =>
            {
                messageBuilder.OpenElement(6, "div");
                messageBuilder.AddAttribute(7, "class", "flex items-center justify-center gap-2");
                messageBuilder.OpenComponent<Icon>(8);
                // A clock icon marks the auto-submit countdown, and every other state with text
                // gets the pulse icon.
                messageBuilder.AddAttribute(9, "Name", AudioState == AudioRecorderState.SilenceDetected && AutoSubmit ? "clock" : "wave-pulse");
                messageBuilder.AddAttribute(10, "Package", "far");
                messageBuilder.AddAttribute(11, "Size", "lg");
                messageBuilder.AddAttribute(12, "AdditionalClasses", uiInformation.IconClasses);
                messageBuilder.CloseComponent();
                messageBuilder.AddMarkupContent(13, " ");
                messageBuilder.OpenElement(14, "span");
                messageBuilder.AddAttribute(15, "class", "text-black font-bold");
                // The cast to MarkupString inserts the text as raw HTML, so the countdown span in
                // the auto-submit message renders as an element rather than as escaped text.
                messageBuilder.AddContent(16, (MarkupString)uiInformation.Text);
                messageBuilder.CloseElement();
                messageBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
    
    /// <summary>
    /// Maps the state to an icon colour suffix, message text and alert type, then builds the final
    /// icon classes. For example, Recording gives "cr-text-success-active fa-beat-fade", while
    /// SilenceDetected without AutoSubmit gives "cr-text-success-active " with a trailing space.
    /// The SilenceDetected arm guarded by AutoSubmit must stay before the plain SilenceDetected
    /// arm, because the first matching arm wins. A null Countdown leaves the countdown span empty.
    /// </summary>
    private (string IconClasses, string Text, string Type) GetUiInformation()
    {
        (string IconClasses, string Text, string Type) info = AudioState switch
        {
            AudioRecorderState.SilenceDetected when AutoSubmit => new("danger-active", $"Submitting in <span class='cr-text-danger-active py-1 px-2 cr-bg-layout rounded animate__animated animate__flash animate__slower animate__infinite'>{Countdown}</span> or continue speaking", "error"),
            AudioRecorderState.SilenceDetected => new("success-active", "Click next to submit", "success"),
            AudioRecorderState.AiSpeaking => new("primary", "Engage is speaking...", "info"),
            AudioRecorderState.WaitingForSpeech => new("warning-active", "Start speaking when you're ready...", "warning"),
            AudioRecorderState.Recording => new("success-active", "Engage is listening...", "success"),
            _ => new("primary", null, "info")
        };

        // Only recording and AI speaking make the icon pulse.
        var beat = AudioState is AudioRecorderState.Recording or AudioRecorderState.AiSpeaking;
        return ("cr-text-" + info.IconClasses + " " + (beat ? "fa-beat-fade" : ""), info.Text, info.Type);
    }
}
