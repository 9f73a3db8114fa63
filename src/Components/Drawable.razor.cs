using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

/// <summary>
///     A simple image component
/// </summary>
public class Drawable : ComponentBase
{
    /// <summary>
    ///     The source to the image
    /// </summary>
    [Parameter]
    public string? Source { get; set; }

    /// <summary>
    ///     Alt text of the image
    /// </summary>
    [Parameter]
    public string? AltText { get; set; }

    /// <summary>
    ///     Custom classes to apply to the image
    /// </summary>
    [Parameter]
    public string? AdditionalClasses { get; set; }

    /// <summary>
    ///     Renders the image
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        // Null attribute values are left off the rendered img element.
        builder.AddAttribute(1, "src", Source);
        builder.AddAttribute(2, "class", AdditionalClasses);
        builder.AddAttribute(3, "alt", AltText);
        builder.CloseElement();
    }
}
