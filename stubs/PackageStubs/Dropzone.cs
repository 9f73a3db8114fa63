// Stand-in for the Plk.Blazor.DragDrop package, which no registry here serves: the Dropzone
// component with the parameters SharedFrontend hands it, reordering its Items with HTML5 drag and drop.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Plk.Blazor.DragDrop;

public class Dropzone<TItem> : ComponentBase
{
    private TItem? _dragged;
    private bool _dragging;

    [Parameter] public List<TItem>? Items { get; set; }
    [Parameter] public EventCallback<TItem> OnItemDrop { get; set; }
    [Parameter] public EventCallback<TItem> OnItemDropRejected { get; set; }
    [Parameter] public Func<TItem, TItem, bool>? Accepts { get; set; }
    [Parameter] public Func<TItem, bool>? AllowsDrag { get; set; }
    [Parameter] public Action<TItem>? DragEnd { get; set; }
    [Parameter] public RenderFragment<TItem>? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "plk-dd-dropzone");
        foreach (var item in Items ?? [])
        {
            builder.OpenElement(2, "div");
            builder.SetKey(item);
            builder.AddAttribute(3, "class", "plk-dd-draggable");
            builder.AddAttribute(4, "draggable", (AllowsDrag?.Invoke(item) ?? true) ? "true" : "false");
            builder.AddAttribute(5, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => StartDrag(item)));
            builder.AddAttribute(6, "ondragover", EventCallback.Factory.Create<DragEventArgs>(this, () => { }));
            builder.AddEventPreventDefaultAttribute(7, "ondragover", true);
            builder.AddAttribute(8, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => DropOn(item)));
            builder.AddEventPreventDefaultAttribute(9, "ondrop", true);
            builder.AddAttribute(10, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, EndDrag));
            builder.AddContent(11, ChildContent?.Invoke(item));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void StartDrag(TItem item)
    {
        if (AllowsDrag?.Invoke(item) == false)
            return;
        _dragged = item;
        _dragging = true;
    }

    private async Task DropOn(TItem target)
    {
        if (!_dragging || Items is null)
            return;
        var dragged = _dragged!;
        _dragging = false;

        if (Accepts?.Invoke(dragged, target) == false)
        {
            await OnItemDropRejected.InvokeAsync(dragged);
            return;
        }

        var to = Items.IndexOf(target);
        Items.Remove(dragged);
        Items.Insert(to, dragged);
        await OnItemDrop.InvokeAsync(dragged);
    }

    private void EndDrag()
    {
        _dragging = false;
        DragEnd?.Invoke(_dragged!);
    }
}
