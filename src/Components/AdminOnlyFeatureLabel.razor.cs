/*
 * Lays out an admin-only marker row made of an info icon with a hover tooltip, a briefcase icon,
 * and the caller's content. The content sits in a growing cell that fills the remaining width.
 * AdminOnlyFeature wraps its content in this label once the admin policy check passes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using ForwardRef = AntDesign.ForwardRef;
using Placement = AntDesign.Placement;
using Tooltip = AntDesign.Tooltip;

namespace SharedFrontend.Components;

public class AdminOnlyFeatureLabel : ComponentBase {
    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;
    
    [Parameter]
    public string? AdditionalClasses { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenElement(0, "div");
        // AdditionalClasses is appended after a space; when it is null, the concatenation yields
        // only the base classes plus a trailing space.
        __builder.AddAttribute(1, "class", "flex items-center gap-2 " + AdditionalClasses);
        __builder.OpenComponent<Tooltip>(2);
        __builder.AddAttribute(3, "Placement", RuntimeHelpers.TypeCheck<Placement>(Placement.BottomLeft));
        __builder.AddAttribute(4, "TitleTemplate", (RenderFragment)((__builder2) => {
            __builder2.AddMarkupContent(5, "\n            This feature is only available to SolteFen Admins.\n        ");
        }));
        // The Unbound template lets the tooltip attach to an element it does not wrap: the span's
        // reference is stored in the ForwardRef, and the tooltip anchors to that span.
        __builder.AddAttribute(6, "Unbound", (RenderFragment<ForwardRef>)((tooltipContext) => (__builder2) => {
            __builder2.OpenElement(7, "span");
            __builder2.AddAttribute(8, "class", "leading-none");
            __builder2.AddElementReferenceCapture(9, (ElementReference __value) => tooltipContext.Current = __value);
            __builder2.OpenComponent<Icon>(10);
            __builder2.AddAttribute(11, "Name", RuntimeHelpers.TypeCheck<string>("info-circle"));
            __builder2.AddAttribute(12, "Inline", RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(13, "\n\n    ");
        __builder.OpenComponent<Icon>(14);
        __builder.AddAttribute(15, "Name", RuntimeHelpers.TypeCheck<string>("briefcase"));
        __builder.AddAttribute(16, "Package", RuntimeHelpers.TypeCheck<string>("fas"));
        __builder.AddAttribute(17, "Size", RuntimeHelpers.TypeCheck<string>("xs"));
        __builder.AddAttribute(18, "Inline", RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
        __builder.AddMarkupContent(19, "\n\n    ");
        // flex-grow lets the child content take up the space left after the two icons.
        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", "flex-grow");
        __builder.AddContent(22, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
