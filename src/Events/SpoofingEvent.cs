/*
 * Event message carrying an optional access token and a granted flag.
 */
namespace SharedFrontend.Events;

public sealed class SpoofingEvent
{
    public string? AccessToken { get; set; }

    public bool AccessTokenGranted { get; set; }
}
