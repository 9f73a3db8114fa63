/*
 * Renders two logo images, one hidden in dark mode and one shown only in dark mode, so the logo
 * switches with the theme through CSS alone.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

public class ConnectLogo : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div><img class=\"dark:hidden\" src=\"images/Connect-Logo.png\" alt=\"Connect Logo\">\n    <img class=\"hidden dark:inline\" src=\"images/Connect-Logo-Dark.png\" alt=\"Connect Logo\"></div>");
    }
}
