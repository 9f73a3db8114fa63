/*
 * Parameter holder for a full-width message card: the markup receives the content, state flags and
 * extra classes, and the only derived value marks the clarification-request variant.
 */
using Microsoft.AspNetCore.Components;
using SharedFrontend.Enums;

namespace SharedFrontend.Components;

public partial class FullWidthMessageCard
{
    [Parameter]
    public MessageVariant Variant { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public bool HasError { get; set; }

    [Parameter]
    public bool NeedsRegeneration { get; set; }

    [Parameter]
    public string AdditionalClasses { get; set; } = default!;

    [Parameter]
    public bool IsResearcher { get; set; }

    private bool IsRequestingClarification => Variant == MessageVariant.RequestForClarification;
}
