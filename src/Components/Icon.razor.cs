/*
 * Builds the CSS class string for a Font Awesome style icon from a package prefix, icon name,
 * optional size and toggles, plus caller-supplied classes; unmatched attributes are captured for
 * the markup.
 */
using Microsoft.AspNetCore.Components;
using BlazorComponentUtilities;

namespace SharedFrontend.Components;

public partial class Icon : ComponentBase
{
    [Parameter]
    public string Name { get; set; } = default!;

    [Parameter]
    public string Package { get; set; } = "far";

    [Parameter]
    public string Size { get; set; } = "";

    [Parameter]
    public string AdditionalClasses { get; set; } = default!;

    [Parameter]
    public bool Spin { get; set; }

    [Parameter]
    public bool FixedWidth { get; set; }

    [Parameter]
    public bool Inline { get; set; }

    [Parameter]
    public string Animation { get; set; } = string.Empty;

    [Parameter]
    public string DefaultClasses { get; set; } = "";

    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> Attributes { get; set; } = default!;

    /// <summary>
    /// An empty Size adds no size class; Size "lg" becomes "fa-lg".
    /// </summary>
    private string ComputedSize => Size switch
    {
        "" => "",
        _ => "fa-" + Size
    };

    /// <summary>
    /// Example: Package "far", Name "user", Size "lg" and FixedWidth true give "far fa-lg fa-user
    /// fa-fw". The animation class is added only while Spin is off, so spinning wins over any
    /// Animation.
    /// </summary>
    private string Classes => new CssBuilder($"{Package} {ComputedSize}")
        .AddClass($"fa-{Name}")
        .AddClass("fa-fw", FixedWidth)
        .AddClass("fa-spin", Spin)
        .AddClass("align-middle", Inline)
        .AddClass($"fa-{Animation}", !string.IsNullOrWhiteSpace(Animation) && !Spin)
        .AddClass(DefaultClasses, !string.IsNullOrWhiteSpace(DefaultClasses))
        .AddClass(AdditionalClasses, !string.IsNullOrWhiteSpace(AdditionalClasses))
        .Build();
}
