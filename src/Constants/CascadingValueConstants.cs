/*
 * Names of cascading values, spelled once so that providers and consumers agree.
 */
namespace SharedFrontend.Constants;

public static class CascadingValueConstants
{
    /// <summary>
    /// nameof makes each value equal to its identifier, so this is "DisplayAdminDetails".
    /// </summary>
    public const string DisplayAdminDetails = nameof(DisplayAdminDetails);
    public const string IsAdmin = nameof(IsAdmin);
}
