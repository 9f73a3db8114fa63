/*
 * Shows an end-of-preview Alert whose message row holds the caller's text and a "New Preview"
 * button that raises OnClick. The alert is styled as success when InterviewStatus is Completed and
 * as error for every other status. Extra classes from AdditionalClasses are appended after the
 * generated class name.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Shared.Enums;
using Shared.Extensions;

namespace SharedFrontend.Components;

public class PreviewSessionDoneAlert : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AntDesign.Alert>(0);
        __builder.AddAttribute(1, "Type", AlertType);
        // A null AdditionalClasses concatenates as an empty string, which leaves only a trailing
        // space after the generated class.
        __builder.AddAttribute(2, "Class", ".preview-complete-alert".ToClassName() + " " + AdditionalClasses);
        __builder.AddAttribute(3, "Style", "margin-top:2rem");
        __builder.AddAttribute(4, "ShowIcon", true);
        // MessageTemplate is used instead of a plain message string so the button can sit beside
        // the text, pushed apart by justify-between.
        __builder.AddAttribute(5, "MessageTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "flex justify-between items-center");
            __builder2.OpenElement(8, "span");
            __builder2.AddContent(9, Message);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\n            ");
            __builder2.OpenComponent<AntDesign.Button>(11);
            __builder2.AddAttribute(12, "Type", "default");
            // Clicks go straight to the parent's OnClick, and the component keeps no state of its
            // own.
            __builder2.AddAttribute(13, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick));
            __builder2.AddAttribute(14, "Class", "sm:self-end " + ".start-new-preview-session-button".ToClassName());
            __builder2.AddAttribute(15, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(16, "<span>New Preview</span>");
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
    }

    [Parameter, EditorRequired]
    public InterviewStatus InterviewStatus { get; set; } = default;

    [Parameter, EditorRequired]
    public EventCallback OnClick { get; set; } = default;

    [Parameter, EditorRequired]
    public string Message { get; set; } = default!;

    [Parameter]
    public string? AdditionalClasses { get; set; } = default;

    /// <summary>
    /// Any status other than Completed maps to error, including NotStarted.
    /// </summary>
    private string AlertType => InterviewStatus is InterviewStatus.Completed
        ? "success"
        : "error";
}
