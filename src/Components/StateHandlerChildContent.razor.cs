/*
 * Renders nothing itself. On initialization it hands its State and ChildContent to the cascading
 * StateHandler, which then shows that content whenever CurrentState equals State.
 */
using Microsoft.AspNetCore.Components;

namespace SharedFrontend.Components;

public class StateHandlerChildContent<TState> : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }

    [Parameter, EditorRequired]
    public required TState State { get; set; }

    [Parameter, EditorRequired]
    public required RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Requires an enclosing StateHandler with the same TState.
    /// </summary>
    [CascadingParameter]
    public StateHandler<TState> StateHandler { get; set; } = default!;

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Runs only once, so later changes to State or ChildContent are not registered again.
        await StateHandler.SetState(State, ChildContent);
    }
}
