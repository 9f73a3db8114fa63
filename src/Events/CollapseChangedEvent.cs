/*
 * Event message carrying the new collapse state, fixed at initialization.
 */
namespace SharedFrontend.Events;

public class CollapseChangedEvent
{
    public bool Collapse { get; init; }
}
