using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

/// <summary>
/// Shows an error message in place of content that could not be loaded.
/// </summary>
public class ErrorRobot : ComponentBase
{
    [Parameter]
    public string? ErrorMessage { get; set; }

    [Parameter]
    public string? AdditionalClasses { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position for render diffing; keep them unique and
        // constant when editing.
        builder.OpenComponent<CenteredContent>(0);
        // The layout classes are always applied; AdditionalClasses is appended after a space, and
        // null adds nothing.
        builder.AddAttribute(1, "AdditionalClasses", "flex-col gap-y-2 p-4 " + AdditionalClasses);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Icon>(3);
            content.AddAttribute(4, "Name", "robot");
            content.AddAttribute(5, "Size", "2x");
            content.AddAttribute(6, "AdditionalClasses", "cr-text-danger-active");
            content.CloseComponent();
            content.OpenElement(7, "p");
            content.AddAttribute(8, "class", "cr-text-secondary error-robot-message");
            // A null ErrorMessage renders an empty paragraph under the icon.
            content.AddContent(9, ErrorMessage);
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
