// Stand-in for the BlazorComponentUtilities package, which no registry here serves: the CssBuilder
// members that SharedFrontend calls, written from those callers.
namespace BlazorComponentUtilities;

public class CssBuilder
{
    private readonly List<string> _classes = [];

    public CssBuilder()
    {
    }

    public CssBuilder(string value) => AddClass(value);

    public CssBuilder AddClass(string value) => AddClass(value, true);

    public CssBuilder AddClass(string value, bool when)
    {
        if (when && !string.IsNullOrWhiteSpace(value))
            _classes.Add(value.Trim());
        return this;
    }

    public string Build() => string.Join(" ", _classes);
}
