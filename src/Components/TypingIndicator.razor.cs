/*
 * Draws three solid circle icons in a flex row that carries the typing-indicator class. Extra
 * classes from the caller are placed before that class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

public class TypingIndicator : ComponentBase
{
    [Parameter]
    public string AdditionalClasses { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-x-1 p-3 " + AdditionalClasses + " typing-indicator");
        // Each loop pass reuses sequence numbers 2 to 4, since all three icons come from the same
        // code position.
        for (var i = 0; i < 3; i++)
        {
            builder.OpenComponent<Icon>(2);
            builder.AddAttribute(3, "Name", "circle");
            builder.AddAttribute(4, "Package", "fas");
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
