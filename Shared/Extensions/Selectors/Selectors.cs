namespace Shared.Extensions.Selectors;

// Class selectors that mark elements for the apps' scripts and tests; ToClassName gives the class.

public static class ThemeDetailsSelectors
{
    /// <summary>
    /// Each selector starts with a dot and appends the id as given, so the id must be valid inside
    /// a class name.
    /// </summary>
    public static string MessageId(string messageId) => $".theme-message-{messageId}";
}

public static class ParticipantSessionSelectors
{
    public static string SelectOption(string optionId) => $".select-option-{optionId}";
    public static string MessageId(string messageId) => $".message-{messageId}";
    /// <summary>
    /// The index is written as a plain number: 3 gives .message-index-3.
    /// </summary>
    public static string MessageIndex(int index) => $".message-index-{index}";
}

public static class FlaggedMessageSelectors
{
    public static string FlagMessageButton(string messageId) => $".flag-message-button-{messageId}";
    public static string FlagMessageIcon(string messageId) => $".flag-message-icon-{messageId}";
    public static string FlagMessageDetailsThanks(string messageId) => $".flag-message-details-thanks-{messageId}";
    public static string FlagMessageDetailsMenu(string messageId) => $".flag-message-details-menu-{messageId}";
    public static string FlagMessageDetailsCloseButton(string messageId) => $".flag-message-details-close-button-{messageId}";
    /// <summary>
    /// Spaces become hyphens and letters go lower case: "Not Relevant" with id m1 gives
    /// .flag-message-reason-not-relevant-m1.
    /// </summary>
    public static string FlagMessageReason(string reason, string messageId) => $".flag-message-reason-{reason.Replace(' ', '-').ToLowerInvariant()}-{messageId}";
    public static string FlagMessageDetailsTextArea(string messageId) => $".flag-message-details-textarea-{messageId}";
    public static string FlagMessageDetailsSubmitButton(string messageId) => $".flag-message-details-submit-button-{messageId}";
}

public static class ModelViewSessionSelectors
{
    /// <summary>
    /// Fixed selectors with no id, so they match every such element on the page.
    /// </summary>
    public const string SurveyActionButton = ".survey-action-button";
    public const string ShowClarifyInputButton = ".show-clarify-input-button";
}
