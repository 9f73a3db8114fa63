/*
 * Publishes a new UpdateAppStateEvent through the event aggregator and returns the publish task
 * for the caller to await.
 */
using EventAggregator.Blazor;
using SharedFrontend.Events;

namespace SharedFrontend.Extensions;

public static class EventAggregatorExtensions
{
  public static Task UpdateAppState(this IEventAggregator eventAggregator)
  {
    return eventAggregator.PublishAsync(new UpdateAppStateEvent());
  }
}
