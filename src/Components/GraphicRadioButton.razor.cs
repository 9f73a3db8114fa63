/*
 * Clickable option tile with image and text content that takes part in two-way binding through
 * Selected and SelectedChanged; a click reports this tile's Value to the parent, which owns the
 * selection.
 */
using Microsoft.AspNetCore.Components;


namespace SharedFrontend.Components;

public partial class GraphicRadioButton: BaseComponent
{
    [Parameter]
    public RenderFragment ImageFragment { get; set; } = default!;
    [Parameter]
    public RenderFragment TextFragment { get; set; } = default!;
    [Parameter]
    public string Selected { get; set; } = default!;
    [Parameter]
    public EventCallback<string> SelectedChanged { get; set; }
    [Parameter]
    public string Value { get; set; } = default!;
    [Parameter]
    public bool Disabled { get; set; }
    [Parameter]
    public bool Selectable { get; set; } = true;
    [Parameter]
    public string AdditionalClasses { get; set; } = default!;

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> Attributes { get; set; } = default!;

    /// <summary>
    /// Selected is never assigned here, so the parent must update it from the callback; a disabled
    /// or non-selectable tile ignores the click.
    /// </summary>
    private async Task HandleClick()
    {
        if (Selectable && !Disabled)
        {
            await SelectedChanged.InvokeAsync(Value);
        }
    }
}
