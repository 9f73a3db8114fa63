using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using SharedFrontend.Extensions;

namespace SharedFrontend.Components;

/// <summary>
/// Checkbox that stores the user's choice to stop seeing a confirmation modal, one stored flag per
/// Key.
/// </summary>
public class SuppressConfirmationModalOption : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AntDesign.Checkbox>(0);
        __builder.AddAttribute(1, "Checked", _isChecked);
        __builder.AddAttribute(2, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, async (bool value) =>
        {
            _isChecked = value;
            // The stored value is written on every toggle, so unchecking also persists false.
            await UpdateLocalStorage();
        }));
        __builder.AddAttribute(3, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => _isChecked));
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(5, "\n    Do not show this message again\n");
        }
        ));
        __builder.CloseComponent();
    }

    [Parameter]
    public string Key { get; set; } = default!;

    private bool _isChecked;
    private string _localStorageKey = default!;

    /// <inheritdoc/>
    protected override void OnParametersSet()
    {
        // The key that writes use; it follows Key.
        _localStorageKey = Constants.LocalStorageConstants.SuppressConfirmationModal(Key);
    }

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
        // Reads the stored flag only once; an absent entry counts as unchecked, and a later Key
        // change does not reload it. OnInitializedAsync runs before OnParametersSet, so the key is
        // built here.
        _isChecked = await LocalStorage.GetItemOrDefaultAsync(Constants.LocalStorageConstants.SuppressConfirmationModal(Key), false);
    }

    private async Task UpdateLocalStorage()
    {
        await LocalStorage.SetItemAsync(_localStorageKey, _isChecked);
    }

    [Inject]
    private ILocalStorageService LocalStorage { get; set; } = default!;
}
