using AntDesign;
using BlazorComponentUtilities;
using SharedFrontend.Events;
using SharedFrontend.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace SharedFrontend.Components;

public abstract class PaginatedQueryParameterComponent : BaseComponent, IDisposable, IAsyncDisposable {
  protected int Total;
  protected abstract string GetPageBaseUrl();
  protected abstract Task OnLocationChanged();
  
  private string? _oldUrl;
  private IDisposable? _locationHandlerDisposable;

  [Parameter]
  [SupplyParameterFromQuery(Name = "page")]
  public int? PageQueryStringParameter { get; set; }
  
  [Parameter]
  [SupplyParameterFromQuery(Name = "size")]
  public int? PageSizeQueryStringParameter { get; set; }

  /// <summary>
  /// A missing or zero value falls back to page 1; negatives pass through unchanged.
  /// </summary>
  protected int Page => PageQueryStringParameter is null || PageQueryStringParameter == 0 ? 1 : PageQueryStringParameter.Value;
  /// <summary>
  /// A missing or zero value falls back to 10 items per page.
  /// </summary>
  protected int PageSize => PageSizeQueryStringParameter is null || PageSizeQueryStringParameter == 0 ? 10 : PageSizeQueryStringParameter.Value;

  protected override async Task OnAfterRenderAsync(bool firstRender) {
    await base.OnAfterRenderAsync(firstRender);

    if (firstRender) {
      // Subscribed after the first render rather than in OnInitialized, so the initial load is
      // left to the derived page.
      NavigationManager.LocationChanged += OnLocationChanged;
      // Runs before each navigation and publishes the target so other listeners can react; it does
      // not cancel navigation.
      _locationHandlerDisposable = NavigationManager.RegisterLocationChangingHandler(PublishLocationChangingEvent);
    }
  }

  private async ValueTask PublishLocationChangingEvent(LocationChangingContext arg) {
    await EventAggregator.PublishAsync(new LocationChangingEvent { TargetLocation = arg.TargetLocation });
  }

  //Signature is async void because its an event handler
  private async void OnLocationChanged(object? sender, LocationChangedEventArgs e) {
    Logger.LogInformation($"{nameof(OnLocationChanged)}(..., {{{nameof(e.Location)}: {e.Location}}})");
    //The event seems to be raised twice for some reason, but the second time location doesn't actually change
    await HandleLocationChanged(e.Location);
  }

  private async ValueTask HandleLocationChanged(string location) {
    Logger.LogInformation($"{nameof(HandleLocationChanged)}({nameof(location)}: {location})");
    Logger.LogInformation("GetPageBaseUrl() = " + GetPageBaseUrl());

    // Substring match: any address containing the base URL counts as this page, including longer
    // paths that share it.
    if (location.Contains(GetPageBaseUrl())) {
      Logger.LogInformation("The new URL still is this page.");
      // Comparing with the last handled address drops the duplicate event that arrives with an
      // unchanged location, so data is not reloaded twice.
      if (_oldUrl != location) {
        _oldUrl = location;

        //Scroll to top because the page's content is wrapped in an overflow
        JS.ScrollToTopOfScrollingContainer();

        //The below code is the logic you actually want to do when the location is for this page (querystring params etc..)
        await OnLocationChanged();
      }
    }
    else {
      Logger.LogInformation("The new URL is not this page.");
    }
  }

  /// <summary>
  /// <para>
  /// Retains query parameters of the current page and adds a new one.
  /// </para>
  /// <para>
  /// If a parameter with the same name already exists, it will be overwritten.
  /// </para>
  /// </summary>
  protected void UpdateQueryString(string paramName, object paramValue, bool? returnToDefaultPage = true) {
    // The named parameter is set and all other query parameters are kept; "page" is reset to 1
    // unless returnToDefaultPage is false or null.
    var uri = NavigationManager.GetUriWithQueryParameters(
      new Dictionary<string, object?> {
        { paramName, paramValue },
        { "page", returnToDefaultPage == true ? 1 : Page }
      });
    // replace: true swaps the history entry, so filter and paging changes do not pile up in the
    // back stack.
    NavigationManager.NavigateTo(uri, forceLoad: false, replace: true);
  }

  private void HandlePaginationChange(int page, int pageSize) {
    Logger.LogInformation($"{nameof(HandlePaginationChange)}({nameof(page)}: {page}, {nameof(pageSize)}: {pageSize})");

    //Re-set back to first page whenever the page size (supplied or the default) changes so that we don't
    //end up on a page where there are no results (i.e. we were on, say, page 2/5 with a size of 10, but then increase it
    //to 30. At that point, there are only 3 pages so page 2 would display no results).
    if (pageSize != PageSize) {
      page = 1;
    }

    var uri = NavigationManager.GetUriWithQueryParameters(
      new Dictionary<string, object?> {
      { "page", page },
      { "size", pageSize }
    });
    NavigationManager.NavigateTo(uri, forceLoad: false, replace: true);
  }

  /// <summary>
  /// Built by hand so each use reads the current Total, Page and PageSize from this component.
  /// </summary>
  protected RenderFragment ResponsivePagination(string additionalClasses = "") => builder => {
    builder.OpenComponent<global::SharedFrontend.Components.ResponsivePagination>(0);
    builder.AddAttribute(1, "Total", Total);
    builder.AddAttribute(2, "PageSize", PageSize);
    builder.AddAttribute(3, "Page", Page);
    builder.AddAttribute(4, "OnChange",
      EventCallback.Factory.Create<PaginationEventArgs>(this, args => HandlePaginationChange(args.Page, args.PageSize)));
    builder.AddAttribute(5, "AdditionalClasses", additionalClasses);
    builder.CloseComponent();
  };

  /// <summary>
  /// Hides the base Dispose; unsubscribing twice through Dispose and DisposeAsync is harmless
  /// because removing a handler not attached has no effect.
  /// </summary>
  public new void Dispose() {
    //Unsubscribe from events
    base.Dispose(); //Handles default unsubscription from EventAggregator.
    NavigationManager.LocationChanged -= OnLocationChanged;

    //Dispose of location handling (specifically, the handler registered in OnAfterRenderAsync)
    _locationHandlerDisposable?.Dispose();
  }

  /// <summary>
  /// The renderer calls only this when a component has both dispose methods, so the base
  /// unsubscription runs here too.
  /// </summary>
  public ValueTask DisposeAsync() {
    base.Dispose();
    NavigationManager.LocationChanged -= OnLocationChanged;
    _locationHandlerDisposable?.Dispose();
    return ValueTask.CompletedTask;
  }
}
