/*
 * Media query strings. CannotHover matches devices whose primary input cannot hover, such as touch
 * screens.
 */
namespace SharedFrontend.Constants;

public static class MediaQueries
{
    public const string CannotHover = "(hover:none)";
}
