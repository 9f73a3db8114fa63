/*
 * Renders an attention-check analysis as a single collapsible panel. The panel header states pass
 * or fail, and the body is a small bordered list of category scores, with the configured threshold
 * above the list and the final score below it. Every score row and the footer are colored by the
 * same threshold test in GetTextColorClass, so changing that test recolors all of them together.
 * Every part of the tree reads Analysis without a null check, so the parent must supply it before
 * the first render.
 */
using AntDesign;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Types.Message;

namespace SharedFrontend.Components;

public class AIReplyAttentionCheckAnalysis : ComponentBase {
    /// <summary>
    /// Key of the sole Panel inside the Collapse; any string works as long as it stays unique among
    /// that Collapse's panels.
    /// </summary>
    private const string CollapsePanelAnalysisKey = "1";
    
    [Parameter]
    [EditorRequired]
    public AttentionCheckAnalysis Analysis { get; set; } = null!;

    /// <summary>
    /// Header text and color come only from PassedAttentionCheck, not from comparing FinalScore
    /// with the threshold, so the header and the footer's color are driven by separate fields.
    /// </summary>
    private (string Text, string TextColorClass) PassedAttentionCheckDisplay => Analysis.PassedAttentionCheck ?
        ("Attention Check Passed", "cr-text-success-active") :
        ("Attention Check Failed", "cr-text-danger-active");

    /// <summary>
    /// Returns the success color only when a score exists and reaches the threshold inclusively; a
    /// null score always gets the danger color. With a threshold of 70, a score of 70 is success
    /// and 69 is danger.
    /// </summary>
    private string GetTextColorClass(int? value) {
        if (value != null && value >= Analysis.ConfiguredThreshold) {
            return "cr-text-success-active";
        }
        return "cr-text-danger-active";
    }

    /// <summary>
    /// Each sequence number marks a fixed position in the tree for Blazor's diffing, so the numbers
    /// must stay constant per position; reusing or reordering them can make re-renders patch the
    /// wrong nodes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<Collapse>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Panel>(2);
            __builder2.AddAttribute(3, "Key", RuntimeHelpers.TypeCheck<string>(CollapsePanelAnalysisKey));
            __builder2.AddAttribute(4, "HeaderTemplate", (RenderFragment)((__builder3) => {
                __builder3.OpenElement(5, "span");
                __builder3.AddAttribute(6, "class", PassedAttentionCheckDisplay.TextColorClass);
                __builder3.AddContent(7, PassedAttentionCheckDisplay.Text);
                __builder3.CloseElement();
            }));
            __builder2.AddAttribute(8, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenElement(9, "div");
                __builder3.AddAttribute(10, "class", "flex flex-col gap-y-3");
                __builder3.OpenComponent<AntList<KeyValuePair<string, int>>>(11);
                // Rows are sorted by category name with the default string comparer, so their
                // order does not depend on how IndividualCategoryScores happens to enumerate.
                __builder3.AddAttribute(12, "DataSource", RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<string, int>>>(Analysis.IndividualCategoryScores.OrderBy(score => score.Key)));
                __builder3.AddAttribute(13, "Size", RuntimeHelpers.TypeCheck<string>("small"));
                __builder3.AddAttribute(14, "Bordered", RuntimeHelpers.TypeCheck<bool>(true));
                __builder3.AddAttribute(15, "Header", (RenderFragment)((__builder4) => {
                    __builder4.OpenElement(16, "div");
                    __builder4.AddAttribute(17, "class", "flex justify-between gap-x-2 font-bold text-xs");
                    __builder4.OpenElement(18, "span");
                    // Humanize with title casing splits the PascalCase word, giving "Configured
                    // Threshold" as the label.
                    __builder4.AddContent(19, "ConfiguredThreshold".Humanize(LetterCasing.Title));
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(20, "\n                            ");
                    __builder4.OpenElement(21, "span");
                    __builder4.AddContent(22, Analysis.ConfiguredThreshold);
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }));
                // The item template runs once per sorted score, and each row is colored by its own
                // value, so rows above and below the threshold can appear together.
                __builder3.AddAttribute(23, "ChildContent", (RenderFragment<KeyValuePair<string, int>>)((item) => (__builder4) => {
                    __builder4.OpenComponent<ListItem>(24);
                    __builder4.AddAttribute(25, "ChildContent", (RenderFragment)((__builder5) => {
                        __builder5.OpenElement(26, "div");
                        __builder5.AddAttribute(27, "class", "flex justify-between gap-x-2 w-full text-xs " + GetTextColorClass(item.Value));
                        __builder5.OpenElement(28, "span");
                        __builder5.AddContent(29, item.Key);
                        __builder5.CloseElement();
                        __builder5.AddMarkupContent(30, "\n                                ");
                        __builder5.OpenElement(31, "span");
                        __builder5.AddAttribute(32, "class", "font-bold");
                        __builder5.AddContent(33, item.Value);
                        __builder5.CloseElement();
                        __builder5.CloseElement();
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.AddAttribute(34, "Footer", (RenderFragment)((__builder4) => {
                    __builder4.OpenElement(35, "div");
                    // The footer applies the same threshold rule to FinalScore that the item rows
                    // apply to their own values.
                    __builder4.AddAttribute(36, "class", "flex justify-between gap-x-2 font-bold " + GetTextColorClass(Analysis.FinalScore));
                    __builder4.OpenElement(37, "span");
                    __builder4.AddContent(38, "FinalScore".Humanize(LetterCasing.Title));
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(39, "\n                            ");
                    __builder4.OpenElement(40, "span");
                    __builder4.AddContent(41, Analysis.FinalScore);
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
