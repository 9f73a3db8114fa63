/*
 * Fixed ids given to messages that are not stored ones. Each value equals its identifier through
 * nameof.
 */
namespace SharedFrontend.Constants;

public static class MessageConstants
{
    public const string TentativeMessageId = nameof(TentativeMessageId);
    public const string DummyMessageId = nameof(DummyMessageId);
}
