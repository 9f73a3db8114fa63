/*
 * Event message carrying a target location string, which may be null.
 */
namespace SharedFrontend.Events;

public class LocationChangingEvent
{
    public string? TargetLocation { get; set; }
}
