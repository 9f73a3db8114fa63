namespace Shared.Extensions;

public static class SelectorsExtensions
{
    /// <summary>
    /// A class selector without its dot: ".a-b" gives "a-b".
    /// </summary>
    public static string ToClassName(this string selector) => selector.TrimStart('.');

    /// <summary>
    /// An element id as a selector: "x" gives "#x".
    /// </summary>
    public static string ToDomIdSelector(this string id) => "#" + id;
}
