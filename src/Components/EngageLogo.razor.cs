using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

/// <summary>
///     This component renders the Engage logo. It handles switching between the light and
///     dark mode versions
/// </summary>
public class EngageLogo : ComponentBase
{
    /// <summary>
    ///     If the logo should include the tagline
    /// </summary>
    [Parameter]
    public bool WithTag { get; set; } = false;

    /// <summary>
    ///     If the image should be standalone (doesn't include the Engage word)
    /// </summary>
    [Parameter]
    public bool UseStandalone { get; set; } = false;

    /// <summary>
    ///     If the variant of the logo with the knockout effect should be used
    /// </summary>
    [Parameter]
    public bool? UseKnockout { get; set; }

    /// <summary>
    ///     Classes to apply to the parent container of the image(s)
    /// </summary>
    [Parameter]
    public string? AdditionalClasses { get; set; } = null;

    /// <summary>
    ///     If the logos should be grayscaled
    /// </summary>
    [Parameter]
    public bool Grayscale { get; set; } = false;

    /// <summary>
    ///     Renders the light mode and the dark mode image inside a container
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", AdditionalClasses);
        builder.OpenElement(2, "img");
        // Both images are always rendered and the dark-mode variant of Tailwind toggles which one
        // is visible, so switching theme needs no rerender.
        builder.AddAttribute(3, "class", "dark:hidden w-full h-full " + (Grayscale ? "grayscale" : ""));
        builder.AddAttribute(4, "src", GetLightModeSrc());
        builder.AddAttribute(5, "alt", "Engage Logo");
        builder.CloseElement();
        // The whitespace keeps the same spacing between the two images as in the markup form of
        // this layout.
        builder.AddMarkupContent(6, "\n    ");
        builder.OpenElement(7, "img");
        builder.AddAttribute(8, "class", "hidden w-full h-full dark:inline " + (Grayscale ? "grayscale" : ""));
        builder.AddAttribute(9, "src", GetDarkModeSrc());
        builder.AddAttribute(10, "alt", "Engage Logo");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    ///     Gets the path to the needed image for light mode
    /// </summary>
    private string GetLightModeSrc()
    {
        // The standalone image takes priority over the tagline and knockout options in both
        // themes.
        if (UseStandalone)
        {
            return "https://assets.example/engage/app-branding/logos/engage_standalone.svg";
        }

        if (WithTag)
        {
            // Only an explicit true selects the knockout variant in light mode; null and false
            // give the orange-grey logo.
            return UseKnockout == true
                ? "https://assets.example/engage/app-branding/logos/engage_logo_knockout_orange_icon_tagline.svg"
                : "https://assets.example/engage/app-branding/logos/engage_logo_orange_grey_tagline.svg";
        }

        return UseKnockout == true
            ? "https://assets.example/engage/app-branding/logos/engage_logo_knockout_orange_icon_no_tagline.svg"
            : "https://assets.example/engage/app-branding/logos/engage_logo_orange_no_tagline.svg";
    }

    /// <summary>
    ///     Gets the path to the needed image for dark mode
    /// </summary>
    private string GetDarkModeSrc()
    {
        if (UseStandalone)
        {
            return "https://assets.example/engage/app-branding/logos/engage_standalone.svg";
        }

        // In dark mode the rule flips: only an explicit false gives the orange-grey logo, and null
        // falls through to the knockout variant.
        if (UseKnockout == false)
        {
            return WithTag
                ? "https://assets.example/engage/app-branding/logos/engage_logo_orange_grey_tagline.svg"
                : "https://assets.example/engage/app-branding/logos/engage_logo_orange_no_tagline.svg";
        }

        return WithTag
            ? "https://assets.example/engage/app-branding/logos/engage_logo_knockout_orange_icon_tagline.svg"
            : "https://assets.example/engage/app-branding/logos/engage_logo_knockout_orange_icon_no_tagline.svg";
    }
}
