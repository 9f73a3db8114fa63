namespace SharedFrontend.Helpers;

public static class GlobalHelpers
{
    /// <summary>
    /// The class that hides an element unless the condition holds.
    /// </summary>
    public static string ShownWhen(bool condition) => condition ? "" : "hidden";

    /// <summary>
    /// The class that hides an element while the condition holds.
    /// </summary>
    public static string HiddenWhen(bool condition) => ShownWhen(!condition);
}
