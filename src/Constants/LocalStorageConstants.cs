/*
 * Holds local storage key names, plus a builder for per-key confirmation-suppression keys.
 */
namespace SharedFrontend.Constants;

public static class LocalStorageConstants
{
    public const string DarkMode = "darkMode";
    public const string AccountDeactivation = "accountDeactivation";
    public const string CollapseResultsNav = "collapseResultsNav";
    public const string AutoSubmitForSpeechFeature = "autoSubmitForSpeechFeature";
    public const string DisplayAdminDetails = "displayAdminDetails";

    /// <summary>
    /// Prefixes the given key, e.g. "delete" yields "suppressConfirmationModal:delete".
    /// </summary>
    public static string SuppressConfirmationModal(string key)
    {
        return $"suppressConfirmationModal:{key}";
    }
}
