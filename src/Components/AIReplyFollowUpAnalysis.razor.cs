/*
 * Renders a collapsible summary of the one FollowUpAnalysis it receives. The panel header shows
 * the verdict text and color from FollowUpRequiredDisplay next to the final score. The body lists
 * every category score sorted by name, with the configured threshold as the list header and the
 * final score as the footer, and GetTextColorClass colors each score. Below the list, the reason
 * appears in an Alert whose type follows the same follow-up, flagged, accepted order as the
 * header, or a grey placeholder appears when there is no reason. Nothing is cached, so each render
 * reads Analysis afresh.
 */
using AntDesign;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Types.Message;

namespace SharedFrontend.Components;

public class AIReplyFollowUpAnalysis : ComponentBase
{
    /// <summary>
    /// Marked required and read without a null check by every part of the render, so the component
    /// cannot render until a parent supplies it.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public FollowUpAnalysis Analysis { get; set; } = default!;

    /// <summary>
    /// The key needs to be a string since this is a dictionary.
    /// </summary>
    private const string CollapsePanelAnalysisKey = "1";

    /// <summary>
    /// Follow-up takes priority over flagged, and flagged over accepted, so a reply that is both
    /// follow-up and flagged reads "Follow-Up Required".
    /// </summary>
    private (string Text, string TextColorClass) FollowUpRequiredDisplay => Analysis.ShouldFollowUp
        ? ("Follow-Up Required", "cr-text-danger-active")
        : Analysis.ShouldGetFlagged
            ? ("Response Flagged", "cr-text-warning-active")
            : ("Response Accepted", "cr-text-success-active");

    /// <summary>
    /// Pass or fail against an inclusive threshold. With ConfiguredThreshold 70, a value of 70 or
    /// more gets the success class and 69 gets the danger class. Each category row and the footer
    /// use it, but the header does not.
    /// </summary>
    private string GetTextColorClass(int value)
    {
        var pass = value >= Analysis.ConfiguredThreshold;

        return pass ? "cr-text-success-active" : "cr-text-danger-active";
    }

    /// <summary>
    /// Each builder call carries a sequence number that Blazor's diffing uses to match output
    /// between renders, so these numbers should stay constant per call site and increase in source
    /// order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Collapse>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Panel>(2);
            __builder2.AddAttribute(3, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsePanelAnalysisKey));
            __builder2.AddAttribute(4, "HeaderTemplate", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(5, "div");
                // The header color reflects only the verdict flags, so it can disagree with the
                // footer. A final score of 90 against a threshold of 70 with ShouldFollowUp set
                // shows a red header above a green footer.
                __builder3.AddAttribute(6, "class", "flex items-center gap-x-8 justify-between " + FollowUpRequiredDisplay.TextColorClass);
                __builder3.OpenElement(7, "span");
                __builder3.AddContent(8, FollowUpRequiredDisplay.Text);
                __builder3.CloseElement();
                __builder3.AddMarkupContent(9, "\n                ");
                __builder3.OpenElement(10, "span");
                __builder3.AddAttribute(11, "class", "font-bold");
                __builder3.AddContent(12, Analysis.FinalScore);
                __builder3.CloseElement();
                __builder3.CloseElement();
            }
            ));
            __builder2.AddAttribute(13, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(14, "div");
                __builder3.AddAttribute(15, "class", "flex flex-col gap-y-3");
                __builder3.OpenComponent<AntList<KeyValuePair<string, int>>>(16);
                // Sorting by key gives an alphabetical row order however the source enumerates. An
                // empty collection still renders the header and footer with no rows.
                __builder3.AddAttribute(17, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<string, int>>>(Analysis.IndividualCategoryScores.OrderBy(score => score.Key)));
                __builder3.AddAttribute(18, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("small"));
                __builder3.AddAttribute(19, "Bordered", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder3.AddAttribute(20, "Header", (RenderFragment)((__builder4) =>
                {
                    __builder4.OpenElement(21, "div");
                    __builder4.AddAttribute(22, "class", "flex justify-between gap-x-2 font-bold text-xs");
                    __builder4.OpenElement(23, "span");
                    // Humanizer turns the property name into the label, so ConfiguredThreshold
                    // reads "Configured Threshold". Renaming the property changes the visible
                    // text.
                    __builder4.AddContent(24, nameof(Analysis.ConfiguredThreshold).Humanize(LetterCasing.Title));
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(25, "\n                            ");
                    __builder4.OpenElement(26, "span");
                    __builder4.AddContent(27, Analysis.ConfiguredThreshold);
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }
                ));
                // The list calls this template once per sorted entry, with item holding the
                // category name and its score.
                __builder3.AddAttribute(28, "ChildContent", (RenderFragment<KeyValuePair<string, int>>)((item) => (__builder4) =>
                {
                    __builder4.OpenComponent<ListItem>(29);
                    __builder4.AddAttribute(30, "ChildContent", (RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenElement(31, "div");
                        __builder5.AddAttribute(32, "class", "flex justify-between gap-x-2 w-full text-xs " + GetTextColorClass(item.Value));
                        __builder5.OpenElement(33, "span");
                        __builder5.AddContent(34, item.Key);
                        __builder5.CloseElement();
                        __builder5.AddMarkupContent(35, "\n                                ");
                        __builder5.OpenElement(36, "span");
                        __builder5.AddAttribute(37, "class", "font-bold");
                        __builder5.AddContent(38, item.Value);
                        __builder5.CloseElement();
                        __builder5.CloseElement();
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.AddAttribute(39, "Footer", (RenderFragment)((__builder4) =>
                {
                    __builder4.OpenElement(40, "div");
                    __builder4.AddAttribute(41, "class", "flex justify-between gap-x-2 font-bold " + GetTextColorClass(Analysis.FinalScore));
                    __builder4.OpenElement(42, "span");
                    // Same naming rule as the header label: FinalScore becomes "Final Score".
                    __builder4.AddContent(43, nameof(Analysis.FinalScore).Humanize(LetterCasing.Title));
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(44, "\n                            ");
                    __builder4.OpenElement(45, "span");
                    __builder4.AddContent(46, Analysis.FinalScore);
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();

                // Null, empty and whitespace-only reasons all fall back to the placeholder instead
                // of an empty Alert.
                if (string.IsNullOrWhiteSpace(Analysis.Reason))
                {
                    __builder3.OpenElement(47, "span");
                    __builder3.AddAttribute(48, "class", "cr-text-secondary italic");
                    __builder3.AddContent(49, "No reason provided.");
                    __builder3.CloseElement();
                }
                else
                {
                    __builder3.OpenComponent<Alert>(50);
                    // Repeats the header's priority: follow-up gives error, otherwise flagged
                    // gives warning, otherwise success. Keep it in step with
                    // FollowUpRequiredDisplay when changing either.
                    __builder3.AddAttribute(51, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Analysis.ShouldFollowUp ? "error" : Analysis.ShouldGetFlagged ? "warning" : "success"));
                    __builder3.AddAttribute(52, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(53, Analysis.Reason);
                    }
                    ));
                    __builder3.CloseComponent();
                }

                __builder3.CloseElement();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
