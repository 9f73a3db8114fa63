/*
 * Tailwind class names and the media queries that match Tailwind's default breakpoints.
 */
namespace SharedFrontend.Constants;

public static class TailwindCssConstants
{
    public const string TextAlignCenter = "text-center";

    public static class Breakpoints
    {
        /// <summary>
        /// Each query matches from its width upward; Md, for example, matches any viewport at least
        /// 768px wide.
        /// </summary>
        public const string Sm = "(min-width: 640px)";
        public const string Md = "(min-width: 768px)";
        public const string Lg = "(min-width: 1024px)";
        public const string Xl = "(min-width: 1280px)";
        public const string _2xl = "(min-width: 1536px)";
    }
}
