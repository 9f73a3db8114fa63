/*
 * Wraps ChildContent in a full-size flex div that centers it on both axes. AdditionalClasses is
 * appended after the base classes, so callers can add to them but not remove them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

public class CenteredContent : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public string AdditionalClasses { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex items-center justify-center h-full w-full " + AdditionalClasses);
        __builder.AddContent(2, ChildContent);
        __builder.CloseElement();
    }
}
