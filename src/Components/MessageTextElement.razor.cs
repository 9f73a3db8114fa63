/*
 * Parameter holder for a message text element, with a flag marking the clarification-request
 * variant.
 */
using Microsoft.AspNetCore.Components;
using SharedFrontend.Enums;

namespace SharedFrontend.Components;

public partial class MessageTextElement
{
    [Parameter]
    public MessageVariant Variant { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    private bool IsRequestingClarification => Variant == MessageVariant.RequestForClarification;
}
