/*
 * Memberless sealed event message; the type alone is the signal.
 */
namespace SharedFrontend.Events;

public sealed class SpoofingEndEvent
{
}
