/*
 * Renders a copy control inside an Ant Design tooltip and, on click, writes Value through
 * Clipboard.SetTextAsync. Copy either sets a success or error flag or, when UseMessageService is
 * true, shows a toast from the injected MessageService instead. The flags drive the tooltip's
 * visibility and text. While a flag is set, an AutoRefresh child clears it after two seconds and
 * rerenders, which hides the tooltip again. ChildContent, when given, replaces the default
 * icon-and-text button as the clickable trigger.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SharedFrontend.Components;

public class CopyToClipboard : BaseComponent
{
    [Parameter] [EditorRequired] public required string Value { get; set; }
    [Parameter] public string ButtonText { get; set; } = "Copy";
    [Parameter] public bool UseMessageService { get; set; }
    [Parameter] public EventCallback OnAfterCopy { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? AdditionalClasses { get; set; }

    [Inject] private MessageService MessageService { get; set; } = null!;

    /// <summary>
    /// The error path clears _success, so the tooltip shows the error text rather than the success
    /// text.
    /// </summary>
    private bool _success;
    private bool _error;

    private bool IsVisible => _success || _error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Tooltip>(0);
        builder.AddAttribute(1, "Visible", IsVisible);
        // Trigger.None means hover or click never opens the tooltip, so IsVisible alone controls
        // it.
        builder.AddAttribute(2, "Trigger", new[] { Trigger.None });
        builder.AddAttribute(3, "Placement", Placement.Right);
        // RenderCopyTrigger uses sequence numbers 5 to 20, so the title template continues at 21.
        builder.AddAttribute(4, "Unbound", (RenderFragment<ForwardRef>)RenderCopyTrigger);
        builder.AddAttribute(21, "TitleTemplate", (RenderFragment)(title => title.AddContent(22, GetCopyTooltipText())));
        builder.CloseComponent();

        // Only the branch for the current flag renders a timer. For example, after a successful
        // copy _success is true, IntervalReached fires after 2 s and sets it false, and the
        // rerender makes IsVisible false and drops the timer.
        if (_success)
        {
            builder.OpenComponent<AutoRefresh>(23);
            builder.AddAttribute(24, "Interval", TimeSpan.FromSeconds(2));
            builder.AddAttribute(25, "IntervalReached", EventCallback.Factory.Create(this, async () =>
            {
                _success = false;
                await InvokeAsync(StateHasChanged);
            }));
            builder.CloseComponent();
        }
        else if (_error)
        {
            builder.OpenComponent<AutoRefresh>(26);
            builder.AddAttribute(27, "Interval", TimeSpan.FromSeconds(2));
            builder.AddAttribute(28, "IntervalReached", EventCallback.Factory.Create(this, async () =>
            {
                _error = false;
                await InvokeAsync(StateHasChanged);
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The ForwardRef ties the tooltip to the trigger element: it is captured directly for the
    /// custom div and passed through RefBack for the Button.
    /// </summary>
    private RenderFragment RenderCopyTrigger(ForwardRef forwardRef) => builder =>
    {
        if (ChildContent != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Copy));
            // Stopping propagation keeps the click from reaching enclosing elements' click
            // handlers.
            builder.AddEventStopPropagationAttribute(7, "onclick", true);
            builder.AddAttribute(8, "class", AdditionalClasses);
            builder.AddElementReferenceCapture(9, element => forwardRef.Current = element);
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<Button>(11);
        builder.AddAttribute(12, "RefBack", forwardRef);
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Copy));
        builder.AddAttribute(14, "Class", AdditionalClasses);
        builder.AddAttribute(15, "OnClickStopPropagation", true);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Icon>(17);
            content.AddAttribute(18, "Name", "copy");
            content.CloseComponent();
            content.AddMarkupContent(19, " ");
            content.AddContent(20, ButtonText);
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Any exception from the clipboard write, the success toast or OnAfterCopy lands in the catch,
    /// and OnAfterCopy runs only after the write succeeds.
    /// </summary>
    private async Task Copy()
    {
        try
        {
            await Clipboard.SetTextAsync(Value);
            if (!UseMessageService)
            {
                _success = true;
            }
            else
            {
                await MessageService.Success("Copied!");
            }

            await OnAfterCopy.InvokeAsync();
        }
        catch
        {
            if (!UseMessageService)
            {
                _success = false;
                _error = true;
            }
            else
            {
                await MessageService.Error("Error - Try Again");
            }
        }
    }

    /// <summary>
    /// Returns null when neither flag is set, which matches the tooltip being hidden.
    /// </summary>
    private RenderFragment? GetCopyTooltipText() =>
        _success ? (RenderFragment)(builder => builder.AddMarkupContent(29, "<div class=\"text-sm\">Copied!</div>")) :
        _error ? (RenderFragment)(builder => builder.AddMarkupContent(30, "<div class=\"text-xs\">Error - please try again</div>")) :
        null;
}
