/*
 * CSS class names and colours used across the frontend, grouped as custom classes, theme colours
 * and shared utility class strings.
 */
namespace SharedFrontend.Constants;

public static class CssConstants
{
    /// <summary>
    /// Custom class names. Each value must match the spelling of a class defined in a stylesheet.
    /// </summary>
    public static class CustomClasses
    {
        public const string MessageTailRight = "message-tail-right";
        public const string MessageTailLeft = "message-tail-left";
        public const string MessageHighlight = "message-highlight";
        public const string TypingIndicator = "typing-indicator";
        public const string ParticipantMessageOptions = "participant-message-options";
        public const string ProminenceIndicator = "prominence-indicator";
        public const string RangeIndicator = "range-indicator";
        public const string RangeBucketsDiagram = "range-buckets-diagram";
        public const string AnalysisMarkdown = "analysis-markdown";
        public const string ParticipantProgressBar = "participant-progress-bar";
    }

    public static class ThemeColors
    {
        /// <summary>
        /// Hex colour codes kept as strings, so they can be placed straight into inline styles.
        /// </summary>
        public const string Danger = "#F5222D";
        public const string Warning = "#FAAD14";
        public const string Success = "#49AA19";
    }
    
    public static class Shared
    {
        /// <summary>
        /// Two Tailwind width caps on one element. Below the sm breakpoint, the width is capped at
        /// the full width minus 48px; from sm up, the cap is 70%.
        /// </summary>
        public const string SystemMessageContainerClasses = "max-w-[calc(100%-48px)] sm:max-w-[70%]";
    }
}
