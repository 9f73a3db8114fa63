/*
 * Tests the library's page helpers in bUnit: query-string pagination, drag-and-drop reordering,
 * the FluentValidation bridge for EditForm, the graphic radio tile, the suppress-confirmation
 * checkbox kept in local storage, and the AutoRefresh timer. Each test renders the component with
 * the values or callbacks it needs, then asserts on markup, on bUnit's NavigationManager, on
 * recorded JS calls, or on the lists and counters its callbacks fill. SessionsPage is a minimal
 * subclass that logs its two hooks into Events so their order can be checked. The timer test polls
 * with SpinWait because ticks arrive on another thread.
 */
using Blazored.LocalStorage;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using SharedFrontend.Components;

namespace SharedFrontend.Tests;

public class PageToolsTests : LibraryContext
{
    /// <summary>
    /// A list page of an app, paginated through the query string.
    /// </summary>
    public class SessionsPage : PaginatedQueryParameterComponent
    {
        /// <summary>
        /// Each entry records one hook call in order; the location entry holds Page and PageSize as
        /// they stood at that moment.
        /// </summary>
        public List<string> Events { get; } = [];

        /// <summary>
        /// With 100 items and a page size of 10 there are 10 pages, so the page 3 item exists to
        /// click.
        /// </summary>
        protected override void OnInitialized() => Total = 100;
        protected override string GetPageBaseUrl() => "/sessions";
        protected override Task OnLocationChanged() { Events.Add($"location page={Page} size={PageSize}"); return Task.CompletedTask; }
        protected override Task OnQueryStringParametersChangedAsync() { Events.Add("query changed"); return Task.CompletedTask; }
        /// <summary>
        /// The page renders only its pagination control, so the tests find its items directly.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder) => builder.AddContent(0, ResponsivePagination());
    }

    [Fact]
    public void Changing_the_page_writes_the_query_string_and_reports_the_tracked_parameters()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        // Navigating before rendering lets the page read page 2 and size 10 as it starts.
        navigation.NavigateTo("/sessions?page=2&size=10");
        var page = Render<SessionsPage>();

        // Clicking page 3 must change only the page number and keep size 10 in the query.
        page.Find(".hidden .ant-pagination-item-3").Click();

        Assert.EndsWith("/sessions?page=3&size=10", navigation.Uri);
        // The query change is reported after the navigation completes, so the assertion is retried
        // until it appears.
        page.WaitForAssertion(() => Assert.Contains("query changed", page.Instance.Events));
        Assert.Contains("location page=3 size=10", page.Instance.Events);
    }

    [Fact]
    public async Task Leaving_the_page_keeping_the_query_or_removing_the_page_reports_no_change()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/sessions?page=1&size=10&sort=name");
        var page = Render<SessionsPage>();
        var events = page.Instance.Events;

        // The same path with page and size swapped and a different sort; the expected list ends
        // with exactly one query change.
        navigation.NavigateTo("/sessions?size=10&page=1&sort=date");
        // Leaving for another path must add nothing to the events.
        navigation.NavigateTo("/projects?page=4");

        // events[..1] is the first entry alone, which must be the location entry rather than the
        // query change.
        Assert.DoesNotContain("query changed", events[..1]);
        Assert.Equal(["location page=1 size=10", "query changed"], events);

        // After the components are disposed, a later navigation must add no events.
        await DisposeComponentsAsync();
        navigation.NavigateTo("/sessions?page=2");
        Assert.Equal(["location page=1 size=10", "query changed"], events);
    }

    [Fact]
    public void Dragging_an_item_onto_another_moves_it_there()
    {
        // The test expects the drop to reorder this same list instance.
        var items = new List<string> { "a", "b", "c" };
        string? dropped = null;
        var list = Render<DragDrop<string>>(p => p
            .Add(c => c.Items, items)
            .Add(c => c.ItemDisplay, item => $"<span>{item}</span>")
            .Add(c => c.OnItemDrop, EventCallback.Factory.Create<string>(this, item => dropped = item)));

        // Dragging the third item, c, onto the first, a, puts c at index 0 and shifts a and b
        // down, giving c, a, b; OnItemDrop receives the dragged item.
        list.FindAll(".plk-dd-draggable")[2].DragStart();
        list.FindAll(".plk-dd-draggable")[0].Drop();

        Assert.Equal(["c", "a", "b"], items);
        Assert.Equal("c", dropped);
        // The rendered spans follow the new order.
        Assert.Equal("cab", string.Concat(list.FindAll("span").Select(s => s.TextContent)));
    }

    [Fact]
    public void A_drop_the_accept_function_refuses_leaves_the_list_and_is_reported()
    {
        var items = new List<string> { "a", "b", "c" };
        string? rejected = null;
        var list = Render<DragDrop<string>>(p => p
            .Add(c => c.Items, items)
            .Add(c => c.ItemDisplay, item => $"<span>{item}</span>")
            .Add(c => c.Accept, (dragged, target) => target != "a")
            .Add(c => c.OnItemDropRejected, EventCallback.Factory.Create<string>(this, item => rejected = item)));

        list.FindAll(".plk-dd-draggable")[2].DragStart();
        list.FindAll(".plk-dd-draggable")[0].Drop();

        // The list keeps its order, and the rejection callback receives the dragged item, c.
        Assert.Equal(["a", "b", "c"], items);
        Assert.Equal("c", rejected);
    }

    public class Project
    {
        public string Name { get; set; } = "";
    }

    private class ProjectValidator : AbstractValidator<Project>
    {
        /// <summary>
        /// NotEmpty makes the default empty Name invalid, so a new Project fails.
        /// </summary>
        public ProjectValidator() => RuleFor(p => p.Name).NotEmpty().WithMessage("A project needs a name.");
    }

    [Fact]
    public void Fluent_validator_shows_the_validator_messages_in_the_form()
    {
        var project = new Project();
        var submitted = 0;
        // FluentValidator sits inside the EditForm to receive its EditContext; ValidationSummary
        // lists the messages as .validation-message items.
        var form = Render<EditForm>(p => p
            .Add(c => c.Model, project)
            .Add(c => c.OnValidSubmit, EventCallback.Factory.Create<EditContext>(this, () => submitted++))
            .Add(c => c.ChildContent, _ => builder =>
            {
                builder.OpenComponent<FluentValidator<Project>>(0);
                builder.AddAttribute(1, "Validator", new ProjectValidator());
                builder.CloseComponent();
                builder.OpenComponent<ValidationSummary>(2);
                builder.CloseComponent();
            }));

        // The first submit fails validation, shows the validator's message and keeps OnValidSubmit
        // from running.
        form.Find("form").Submit();
        Assert.Equal("A project needs a name.", form.Find(".validation-message").TextContent);
        Assert.Equal(0, submitted);

        // With a name set, the next submit clears the messages and runs OnValidSubmit once.
        project.Name = "Travel";
        form.Find("form").Submit();
        Assert.Empty(form.FindAll(".validation-message"));
        Assert.Equal(1, submitted);
    }

    [Fact]
    public void Fluent_validator_outside_a_form_fails()
    {
        // Without an EditForm there is no EditContext to cascade, and rendering is expected to
        // throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => Render<FluentValidator<Project>>(p => p.Add(c => c.Validator, new ProjectValidator())));
    }

    [Fact]
    public void Graphic_radio_button_reports_its_value_unless_disabled()
    {
        var selected = new List<string>();
        // Each tile has the value "card" while "list" is selected, so a click should report
        // "card".
        IRenderedComponent<GraphicRadioButton> Tile(bool disabled) => Render<GraphicRadioButton>(p => p
            .Add(c => c.Value, "card")
            .Add(c => c.Selected, "list")
            .Add(c => c.Disabled, disabled)
            .Add(c => c.SelectedChanged, EventCallback.Factory.Create<string>(this, selected.Add)));

        Tile(disabled: false).Find("div").Click();
        // The disabled tile's click reports nothing, which leaves exactly one entry.
        Tile(disabled: true).Find("div").Click();

        Assert.Equal(["card"], selected);
        // A tile whose Selected equals its Value carries the cr-border-primary class.
        Assert.Contains("cr-border-primary", Render<GraphicRadioButton>(p => p.Add(c => c.Value, "card").Add(c => c.Selected, "card")).Find("div").ClassName);
    }

    [Fact]
    public void Suppress_option_stores_its_flag_and_reads_it_back()
    {
        // The stored key is this prefix joined to the Key parameter.
        const string key = "suppressConfirmationModal:ToggleSessionFlagState";
        var first = Render<SuppressConfirmationModalOption>(p => p.Add(c => c.Key, "ToggleSessionFlagState"));
        Assert.False(first.Find("input").HasAttribute("checked"));

        first.Find("input").Change(true);

        // Loose JSInterop records the localStorage.setItem call made for the change, with the key
        // and "true".
        var stored = JSInterop.Invocations.Single(i => i.Identifier == "localStorage.setItem");
        Assert.Equal([key, "true"], stored.Arguments);
        // These setups let a new instance read the flag back; getItem answers only for this key.
        JSInterop.Setup<bool>("localStorage.hasOwnProperty", _ => true).SetResult(true);
        JSInterop.Setup<string>("localStorage.getItem", i => (string)i.Arguments[0]! == key).SetResult("true");
        Assert.True(Render<SuppressConfirmationModalOption>(p => p.Add(c => c.Key, "ToggleSessionFlagState")).Find("input").HasAttribute("checked"));
    }

    [Fact]
    public void Auto_refresh_raises_each_interval_and_re_renders_only_when_asked()
    {
        var ticks = 0;
        // Each render builds an AutoRefresh with a 20 ms interval that counts ticks, plus a child
        // that prints the count seen when it renders.
        RenderFragment Counter(bool refresh) => builder =>
        {
            builder.OpenComponent<AutoRefresh>(0);
            builder.AddAttribute(1, "Interval", TimeSpan.FromMilliseconds(20));
            builder.AddAttribute(2, "Refresh", refresh);
            builder.AddAttribute(3, "IntervalReached", EventCallback.Factory.Create(this, () => ticks++));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(5, $"ticks {ticks}")));
            builder.CloseComponent();
        };

        var refreshing = Render(Counter(refresh: true));
        // Ticks come from a timer thread, so the test polls for up to five seconds until three
        // have arrived.
        Assert.True(SpinWait.SpinUntil(() => ticks >= 3, TimeSpan.FromSeconds(5)));
        // With Refresh on, the child renders again with a newer count.
        refreshing.WaitForAssertion(() => Assert.NotEqual("ticks 0", refreshing.Markup));
        refreshing.Dispose();

        // With Refresh off, the markup must still show the count from the first render after three
        // more ticks.
        var still = Render(Counter(refresh: false));
        var before = ticks;
        Assert.True(SpinWait.SpinUntil(() => ticks >= before + 3, TimeSpan.FromSeconds(5)));
        Assert.Equal($"ticks {before}", still.Markup);

        // No Interval leaves the timer off until one is given.
        var offTicks = 0;
        var off = Render<AutoRefresh>(p => p.Add(c => c.IntervalReached, () => offTicks++));
        Thread.Sleep(250);
        Assert.Equal(0, offTicks);
        // Giving an Interval by re-rendering the same instance must start its timer.
        off.Render(p => p.Add(c => c.Interval, TimeSpan.FromMilliseconds(20)));
        Assert.True(SpinWait.SpinUntil(() => offTicks > 0, TimeSpan.FromSeconds(5)));
    }
}
