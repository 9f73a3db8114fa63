/*
 * Renders the same pagination twice and lets CSS breakpoints show only one of them. Below md it
 * shows a compact version with no size changer, and from md up a full version with the size
 * changer. Both copies read Page, PageSize and Total and send their change events to
 * HandlePageChange. That method forwards the new page and size to their binding callbacks and then
 * raises OnChange.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;

namespace SharedFrontend.Components;

public class ResponsivePagination : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Small-screen copy with fewer page links and no size changer; md:hidden removes it at the
        // md breakpoint and above.
        __builder.AddContent(0, Pagination("flex md:hidden " + AdditionalClasses, true, false));
        __builder.AddMarkupContent(1, "\n");
        // Wide-screen copy with the full page links and the size changer; it stays hidden until
        // md, where md:flex shows it.
        __builder.AddContent(2, Pagination("hidden md:flex " + AdditionalClasses, false, true));
    }

    [Parameter]
    public int Total { get; set; } = default;

    [Parameter]
    public int PageSize { get; set; } = default;

    [Parameter]
    public EventCallback<int> PageSizeChanged { get; set; } = default;

    [Parameter]
    public int Page { get; set; } = default;

    [Parameter]
    public EventCallback<int> PageChanged { get; set; } = default;

    [Parameter]
    public PaginationSize DesignSize { get; set; } = default;

    [Parameter]
    public EventCallback<PaginationEventArgs> OnChange { get; set; } = default;

    [Parameter]
    public string? AdditionalClasses { get; set; } = default;

    [Parameter]
    public bool HasLessItem { get; set; } = default;

    [Parameter]
    public bool HasSizeChanger { get; set; } = default;

    /// <summary>
    /// Both copies share these sequence numbers; they stay distinct in the tree because each sits
    /// under its own AddContent position above.
    /// </summary>
    private RenderFragment Pagination(string classes, bool? lessItems, bool? sizeChanger) => (__builder2) =>
    {
        __builder2.OpenComponent<AntDesign.Pagination>(3);
        __builder2.AddAttribute(4, "PageSize", PageSize);
        __builder2.AddAttribute(5, "Current", Page);
        __builder2.AddAttribute(6, "Class", "justify-end mt-3 " + classes);
        __builder2.AddAttribute(7, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<AntDesign.PaginationEventArgs>(this, HandlePageChange));
        __builder2.AddAttribute(8, "Total", Total);
        __builder2.AddAttribute(9, "ShowSizeChanger", sizeChanger ?? HasSizeChanger);
        __builder2.AddAttribute(10, "ShowLessItems", lessItems ?? HasLessItem);
        __builder2.AddAttribute(11, "Size", DesignSize);
        // Hides the control when every item fits on one page: Total 10 with PageSize 10 hides it,
        // while Total 11 shows it.
        __builder2.AddAttribute(12, "HideOnSinglePage", Total <= PageSize);
        __builder2.CloseComponent();
    };

    /// <summary>
    /// Compares the event against the current parameters so that only real changes are forwarded.
    /// With Page 2 and PageSize 10, an event for Page 1 and PageSize 20 fires PageChanged, then
    /// PageSizeChanged, then OnChange once; an event matching both fires nothing.
    /// </summary>
    private async Task HandlePageChange(PaginationEventArgs args)
    {
        var changed = false;

        if (Page != args.Page)
        {
            await HandlePageIndexChange(args);
            changed = true;
        }

        if (PageSize != args.PageSize)
        {
            await HandlePageSizeChange(args);
            changed = true;
        }

        if (changed)
        {
            await OnChange.InvokeAsync(args);
        }
    }

    private async Task HandlePageIndexChange(PaginationEventArgs args)
    {
        // Skipped when the parent has bound no handler for Page.
        if (PageChanged.HasDelegate)
        {
            await PageChanged.InvokeAsync(args.Page);
        }
    }

    private async Task HandlePageSizeChange(PaginationEventArgs args)
    {
        if (PageSizeChanged.HasDelegate)
        {
            await PageSizeChanged.InvokeAsync(args.PageSize);
        }
    }
}
