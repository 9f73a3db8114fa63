/*
 * Renders a div wrapping an img whose source and wrapper style come from the given
 * UiCustomization, with classes supplied by the caller on the wrapper.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.ViewModels;

namespace SharedFrontend.Components;

public class ExternalLogo : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public required UiCustomization Customization { get; set; }
    
    [Parameter] public string? AdditionalClasses { get; set; }
    
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // A null AdditionalClasses still yields an empty class attribute, not an omitted one.
        __builder.AddAttribute(1, "class", AdditionalClasses ?? "");
        __builder.AddAttribute(2, "style", Customization.LogoStyles);
        __builder.OpenElement(3, "img");
        // The image fills the wrapper, so the wrapper's classes and LogoStyles set its size.
        __builder.AddAttribute(4, "class", "w-full h-full");
        __builder.AddAttribute(5, "src", Customization.LogoUrl);
        __builder.AddAttribute(6, "alt", "Logo");
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
