/*
 * Shows the fragment registered for CurrentState above its ChildContent, and cascades itself so
 * descendants can register fragments for each state through SetState. Registering the same state
 * again replaces the earlier fragment. A state with no fragment renders only ChildContent.
 */
using Microsoft.AspNetCore.Components;

namespace SharedFrontend.Components;

public class StateHandler<TState> : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (_stateRenderFragments.TryGetValue(CurrentState, out var renderFragment))
        {
            __builder.AddContent(0, renderFragment);
        }
        __builder.OpenComponent<CascadingValue<StateHandler<TState>>>(1);
        __builder.AddAttribute(2, "Value", this);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddContent(4, ChildContent);
        }
        ));
        __builder.CloseComponent();
    }

    [Parameter, EditorRequired]
    public required TState CurrentState { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    private IDictionary<TState, RenderFragment> _stateRenderFragments = new Dictionary<TState, RenderFragment>();

    /// <summary>
    /// InvokeAsync lets callers trigger the rerender from outside the renderer's context.
    /// </summary>
    public async Task SetState(TState state, RenderFragment fragment)
    {
        _stateRenderFragments[state] = fragment;

        await InvokeAsync(StateHasChanged);
    }
}
