/*
 * Shows a text value as an AntDesign Tag inside CopyToClipboard, so clicking the tag copies Text.
 * The tag displays an optional Label prefix, then DisplayText or Text, then an optional copy icon.
 * When Closable is set, the tag's close click is forwarded to OnClose.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SharedFrontend.Components;

public class CopyableTag : BaseComponent
{
    [Parameter]
    public string Text { get; set; } = default!;

    [Parameter]
    public string? DisplayText { get; set; }

    [Parameter]
    public bool ShowCopyIcon { get; set; }

    [Parameter]
    public bool Closable { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Parameter]
    public Placement TooltipPlacement { get; set; } = Placement.Top;

    [Parameter]
    public string? AdditionalClasses { get; set; }

    [Parameter]
    public string? TextClasses { get; set; }

    [Parameter]
    public string? Label { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        #region Conventional Template __builder
        __builder.OpenComponent<CopyToClipboard>(0);
        // The copied value is always Text, even when DisplayText shows something else.
        __builder.AddAttribute(1, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Text));
        __builder.AddAttribute(2, "AdditionalClasses", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(AdditionalClasses));
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<AntDesign.Tag>(4);
            __builder2.AddAttribute(5, "Closable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Closable));
            // The factory adapts the parameterless OnClose to the Tag's mouse-event callback, and
            // the mouse arguments are dropped.
            __builder2.AddAttribute(6, "OnClose", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClose)));
            __builder2.AddAttribute(7, "Class", "inline-flex items-center justify-between hover:cr-text-primary-hover cursor-pointer");
            __builder2.AddAttribute(8, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // Only null hides the label. An empty string still renders a span holding just the
                // colon.
                if (Label != null)
                {
                    __builder3.OpenElement(9, "span");
                    // With no TextClasses, the label span gets only mr-1.
                    __builder3.AddAttribute(10, "class", TextClasses + " mr-1");
                    __builder3.AddContent(11, Label);
                    __builder3.AddMarkupContent(12, ":\n            ");
                    __builder3.CloseElement();
                }

                __builder3.OpenElement(13, "span");
                __builder3.AddAttribute(14, "class", TextClasses);
                // ?? falls back only on null, so an empty DisplayText shows an empty span rather
                // than Text.
                __builder3.AddContent(15, DisplayText ?? Text);
                __builder3.CloseElement();

                if (ShowCopyIcon)
                {
                    __builder3.OpenComponent<Icon>(16);
                    __builder3.AddAttribute(17, "Name", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("copy"));
                    __builder3.AddAttribute(18, "AdditionalClasses", "ml-2 mb-px");
                    __builder3.CloseComponent();
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();

        #endregion
    }
}
