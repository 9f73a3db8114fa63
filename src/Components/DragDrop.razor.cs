/*
 * Wraps the drag-and-drop library's Dropzone so that each entry in Items is drawn in its own
 * container, holding the optional Header, the caller's ItemDisplay and the optional
 * AdditionalItem. Drop and rejection callbacks go straight to the Dropzone. Whether an item may be
 * dropped or dragged is decided by AcceptItem and HandleAllowsDrag, which combine the caller's
 * delegates with permissive defaults.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plk.Blazor.DragDrop;

namespace SharedFrontend.Components;

/// <summary>
///     Generic drag and drop component that allows the user to move objects via the Z-axis. Users
///     must define what the container classes will look like with the parameter <see cref="ContainerClasses"/>. Users
///     can use the <see cref="ItemDisplay"/> parameter to define what the item will look like inside the container.
/// </summary>
public class DragDrop<TItem> : ComponentBase
{
    [Parameter] 
    public List<TItem>? Items { get; set; }

    [Parameter]
    public RenderFragment<TItem> ItemDisplay { get; set; } = default!;

    [Parameter] 
    public RenderFragment<TItem>? AdditionalItem { get; set; }

    [Parameter] 
    public RenderFragment<TItem>? Header { get; set; }

    [Parameter] 
    public Func<TItem, TItem, bool>? Accept { get; set; }

    [Parameter] 
    public EventCallback<TItem> OnItemDrop { get; set; } = default!;

    [Parameter] 
    public EventCallback<TItem> OnItemDropRejected { get; set; } = default!;

    /// <summary>
    /// The default returns null, so with no caller value the container class is just "mb-2 ".
    /// </summary>
    [Parameter] 
    public Func<TItem, string> ContainerClasses { get; set; } = _ => null!;

    /// <summary>
    /// HandleAllowsDrag combines this with AllowsDrag, so an item can be dragged only when both
    /// allow it.
    /// </summary>
    [Parameter] 
    public Func<TItem, bool> DropZoneAllowsDrag { get; set; } = _ => true;

    [Parameter] 
    public Action<TItem?> DropZoneDragEnd { get; set; } = _ => { };

    [Parameter] public string AdditionalClasses { get; set; } = "";

    [Parameter] 
    public bool AllowsDrag { get; set; } = true;

    /// <summary>
    /// Ignores the item and reads AllowsDrag at each call, so a changed parameter applies to the
    /// next drag check.
    /// </summary>
    private Func<TItem, bool> AllowsDragFunc => _ => AllowsDrag;

    /// <summary>
    ///     Renders the drop zone with a container for each item, holding the optional header,
    ///     the item display and the optional additional item.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", AdditionalClasses);
        builder.OpenComponent<Dropzone<TItem>>(2);
        builder.AddAttribute(3, "Items", Items);
        builder.AddAttribute(4, "OnItemDrop", EventCallback.Factory.Create<TItem>(this, OnItemDrop));
        builder.AddAttribute(5, "OnItemDropRejected", EventCallback.Factory.Create<TItem>(this, OnItemDropRejected));
        builder.AddAttribute(6, "Accepts", new Func<TItem, TItem, bool>(AcceptItem));
        builder.AddAttribute(7, "AllowsDrag", new Func<TItem, bool>(HandleAllowsDrag));
        builder.AddAttribute(8, "DragEnd", DropZoneDragEnd);
        // Dropzone renders this fragment once for each item and passes that item as context;
        // sequence numbers are fixed whether or not the optional parts render.
        builder.AddAttribute(9, "ChildContent", (RenderFragment<TItem>)(context => content =>
        {
            content.OpenElement(10, "div");
            // For example, ContainerClasses returning "bg-white" gives the class "mb-2 bg-white".
            content.AddAttribute(11, "class", "mb-2 " + ContainerClasses(context));
            if (Header != null)
            {
                content.OpenElement(12, "div");
                content.AddContent(13, Header(context));
                content.CloseElement();
            }

            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "flex justify-between items-center");
            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "flex-grow");
            content.AddContent(18, ItemDisplay(context));
            content.CloseElement();
            if (AdditionalItem != null)
            {
                content.OpenElement(19, "div");
                content.AddContent(20, AdditionalItem(context));
                content.CloseElement();
            }

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private async Task HandleDrop(TItem? droppedItem)
    {
        await OnItemDrop.InvokeAsync(droppedItem);
    }

    private async Task HandleDropRejected()
    {
        await OnItemDrop.InvokeAsync(default);
    }

    private bool AcceptItem(TItem? draggedItem, TItem? dropItem)
    {
        // With no Accept delegate every drop is accepted; the null-forgiving operators hand
        // possibly null items to the caller's delegate unchanged.
        return Accept?.Invoke(draggedItem!, dropItem!) ?? true;
    }

    private bool HandleAllowsDrag(TItem item)
    {
        // For example, with AllowsDrag true but DropZoneAllowsDrag returning false for an item,
        // that item cannot be dragged.
        return AllowsDragFunc.Invoke(item) && DropZoneAllowsDrag(item);
    }
}
