using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

/// <summary>
/// Renders ChildContent, tagged with AdminOnlyFeatureLabel, only for users who meet the "Admin"
/// policy.
/// </summary>
public class AdminOnlyFeature : BaseComponent {
    /// <summary>
    /// By default, the feature will only be displayed when the Admin Details toggle is enabled.
    /// This overrides that, effectively making the feature always act as if the toggle is enabled.
    /// </summary>
    [Parameter]
    public bool AlwaysShow { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    public string? AdditionalClasses { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        // There are two gates. The toggle or AlwaysShow decides whether anything renders, and
        // AuthorizeView still withholds the content from non-admins even when AlwaysShow is true.
        if (DisplayAdminDetails || AlwaysShow) {
            __builder.OpenComponent<AuthorizeView>(0);
            __builder.AddAttribute(1, "Policy", RuntimeHelpers.TypeCheck<string>("Admin"));
            __builder.AddAttribute(2, "ChildContent", (RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenComponent<AdminOnlyFeatureLabel>(3);
                __builder2.AddAttribute(4, "AdditionalClasses", RuntimeHelpers.TypeCheck<string>(AdditionalClasses));
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(6, ChildContent);
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
