/*
 * Event message carrying the admin details toggle state, required at creation.
 */
namespace SharedFrontend.Events;

public class AdminDetailsToggleChangedEvent
{
    public required bool IsEnabled { get; init; }
}
