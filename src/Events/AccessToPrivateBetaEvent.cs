/*
 * Event message carrying a single flag for private beta access.
 */
namespace SharedFrontend.Events;

public class AccessToPrivateBetaEvent
{
    public bool HasAccess { get; set; }
}
