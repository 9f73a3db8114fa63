/*
 * Shows an admin-only switch that reflects the current admin-details setting. When the switch is
 * flipped, it announces the new state through the event aggregator instead of changing that
 * setting itself. Because Checked is bound to the inherited DisplayAdminDetails, the switch only
 * moves once that state is updated and the component re-renders.
 */
using BlazorComponentUtilities;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Extensions;
using SharedFrontend.Events;
using Switch = AntDesign.Switch;

namespace SharedFrontend.Components;

public class AdminDetailsToggle : BaseComponent {
    [Inject]
    private ILocalStorageService LocalStorage { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<AdminOnlyFeature>(0);
        // AlwaysShow keeps the switch visible while details are off; otherwise AdminOnlyFeature
        // renders nothing in that state, which would leave admins no way to turn details back on.
        __builder.AddAttribute(1, "AlwaysShow", true);
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenElement(3, "div");
            __builder2.AddAttribute(4, "class", "flex items-center gap-2 cr-text-secondary font-semibold text-sm leading-none");
            __builder2.AddMarkupContent(5, "<span class=\"hidden sm:inline sm:-mr-1\">Admin</span> Details\n            ");
            __builder2.OpenComponent<Switch>(6);
            __builder2.AddAttribute(7, "Class", RuntimeHelpers.TypeCheck<string>(".admin-details-toggle".ToClassName()));
            __builder2.AddAttribute(8, "Checked", RuntimeHelpers.TypeCheck<bool>(DisplayAdminDetails));
            __builder2.AddAttribute(9, "OnChange", RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>(this, HandleOnChange)));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    private async Task HandleOnChange(bool newValue) {
        // Skips publishing when the requested value already matches the current state, so no
        // redundant event is sent.
        if (DisplayAdminDetails != newValue) {
            await this.EventAggregator.PublishAsync(new AdminDetailsToggleChangedEvent {
                IsEnabled = newValue,
            });
        }
    }
}
