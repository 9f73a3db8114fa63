using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Timer = System.Timers.Timer;

namespace SharedFrontend.Components;

/// <summary>
/// Re-renders its child content every Interval, raising IntervalReached before each re-render.
/// </summary>
public class AutoRefresh : ComponentBase, IDisposable
{
    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public TimeSpan Interval { get; set; }

    [Parameter]
    public bool Refresh { get; set; } = true;

    [Parameter]
    public EventCallback IntervalReached { get; set; }

    private Timer _timer = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, ChildContent);
    }

    protected override void OnInitialized()
    {
        // OnParametersSet sets the interval next, and leaves the timer off for a zero Interval.
        _timer = new Timer();
        _timer.Elapsed += Update;
        _timer.Start();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        if (Interval.TotalMilliseconds > 0)
            _timer.Interval = Interval.TotalMilliseconds;
        // Re-applied on every parameter update, so a new positive Interval re-enables a stopped
        // timer.
        _timer.Enabled = Interval.TotalMilliseconds > 0;
    }

    /// <summary>
    /// Runs on the timer's thread; InvokeAsync moves the re-render onto the renderer.
    /// </summary>
    private async void Update(object? sender, EventArgs args)
    {
        // need to do this before refresh since this might set the new interval
        await IntervalReached.InvokeAsync();

        if (Refresh)
            await InvokeAsync(StateHasChanged);
    }

    public void Dispose() => _timer.Dispose();
}
