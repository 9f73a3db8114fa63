/*
 * Keys that identify confirmation modals. Each value equals its identifier through nameof.
 */
namespace SharedFrontend.Constants;

public static class ConfirmationModalKeys
{
    public const string ToggleSessionFlagState = nameof(ToggleSessionFlagState);
}
