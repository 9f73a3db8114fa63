/*
 * Draws the small avatar badge beside a chat bubble, wrapped in an AntDesign Tooltip. An AI sender
 * gets the EngageLogo on the bubble's left edge and an enabled tooltip greeting whose text depends
 * on IsRequestingClarification. A participant gets a bordered round user icon on the right edge,
 * with the tooltip disabled.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

public class Avatar : ComponentBase
{
    /// <summary>
    /// Negative offsets push the badge just outside the bubble's left or right edge. They work with
    /// the absolute positioning below and the relative outer div that ChatBubble provides.
    /// </summary>
    private const string AiAvatarClasses = "-left-[28px] sm:-left-[32px]";
    private const string ParticipantAvatarClasses = "rounded-full -right-[28px] sm:-right-[32px]";

    [Parameter]
    public bool IsRequestingClarification { get; set; }

    [Parameter]
    public bool IsAi { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        #region Conventional Template __builder
        __builder.OpenComponent<Tooltip>(0);
        __builder.AddAttribute(1, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AntDesign.Placement>(AntDesign.Placement.BottomLeft));
        // Only the AI avatar has a tooltip, and participants get none.
        __builder.AddAttribute(2, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(!IsAi));
        __builder.AddAttribute(3, "TitleTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "flex items-center gap-x-1.5");
            __builder2.OpenComponent<Icon>(6);
            __builder2.AddAttribute(7, "Name", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("wand-magic-sparkles"));
            __builder2.AddAttribute(8, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("sm"));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(9, "\n            ");
            __builder2.OpenElement(10, "span");
            // ChatBubble sets only IsAi, so in its bubbles the greeting is always the second text.
            __builder2.AddContent(11, IsRequestingClarification ? "I'm here to help!" : "Hi there! I am powered by AI");
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        // Unbound hands over a ForwardRef, and capturing the div's reference into it lets the
        // Tooltip attach to this div without adding a wrapper element.
        __builder.AddAttribute(12, "Unbound", (RenderFragment<ForwardRef>)((context) => (__builder2) =>
        {
            __builder2.OpenElement(13, "div");
            // Border and background are added only for participants, while size and bottom offset
            // are shared.
            __builder2.AddAttribute(14, "class", "absolute flex items-center justify-center " + (IsAi ? "" : "border cr-border-primary-border cr-bg-primary-bg") + " \n                 w-6 h-6 sm:w-7 sm:h-7 -bottom-[16px] sm:-bottom-[16px] " + (IsAi ? AiAvatarClasses : ParticipantAvatarClasses));
            __builder2.AddElementReferenceCapture(15, __value => { context.Current = __value; }
            );
            if(IsAi)
            {
                __builder2.OpenComponent<EngageLogo>(16);
                __builder2.AddAttribute(17, "AdditionalClasses", "h-6 ml-1");
                __builder2.AddAttribute(18, "UseStandalone", true);
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<Icon>(19);
                __builder2.AddAttribute(20, "Name", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("user"));
                __builder2.AddAttribute(21, "Package", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fad"));
                __builder2.AddAttribute(22, "AdditionalClasses", "cr-text-primary text-xs sm:text-sm");
                __builder2.AddAttribute(23, "style", "--fa-secondary-opacity:0.6;");
                __builder2.CloseComponent();
            }
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();

        #endregion
    }
}
