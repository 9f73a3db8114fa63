/*
 * Renders one chat message bubble, aligned right for the participant and left for any other
 * sender. It adds an Avatar and a tail only when ShowTail is set. Its outer div is relative so the
 * absolutely placed Avatar can sit just outside the bubble.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Enums;

namespace SharedFrontend.Components;

public class ChatBubble : ComponentBase
{
    [Parameter, EditorRequired]
    public Sender Sender { get; set; }

    [Parameter, EditorRequired]
    public bool ShowTail { get; set; }

    [Parameter, EditorRequired]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public string? AdditionalClasses { get; set; }

    [Parameter]
    public bool Highlight { get; set; }

    [Parameter]
    public bool IsAttentionCheckMessage { get; set; }

    /// <summary>
    /// Background and tail side both follow Sender. The tail class is added only when ShowTail is
    /// true, so a bubble without a tail gets just its background.
    /// </summary>
    private string SenderClasses
    {
        get
        {
            var builder = new BlazorComponentUtilities.CssBuilder();

            builder.AddClass(Sender == Sender.Participant ? "cr-bg-primary-bg" : "cr-bg-container");
            builder.AddClass(Sender == Sender.Participant ? "message-tail-right" : "message-tail-left", ShowTail);

            return builder.Build();
        }
    }

    private bool IsAi => Sender == Sender.AI;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "relative flex " + (Sender == Sender.Participant ? "justify-end" : "justify-start") + " " + (ShowTail ? "mb-1" : "") + " " + AdditionalClasses);
        // Avatar and tail go together, so only bubbles with ShowTail carry an avatar, and those
        // also get the extra bottom margin.
        if (ShowTail)
        {
            __builder.OpenComponent<Avatar>(2);
            __builder.AddAttribute(3, "IsAi", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsAi));
            __builder.CloseComponent();
        }
        __builder.OpenElement(4, "div");
        // Highlight replaces the normal border with a thicker primary one.
        __builder.AddAttribute(5, "class", "border rounded-xl p-3 relative\n         " + (Highlight ? "cr-border-primary-active border-2 message-highlight" : "cr-border") + "\n         " + SenderClasses + "\n         max-w-[calc(100%-48px)] sm:max-w-[70%]");
        __builder.AddContent(6, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
