/*
 * Navigates to app routes that are written as route templates. Leading slashes are trimmed and, by
 * default, every {parameter} placeholder is stripped. NavigationManager.NavigateTo is then called
 * with either the supplied options or the replaceInHistoryStack flag.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;

namespace SharedFrontend.Extensions
{
  public static partial class NavigationExtensions
  {
    public static void NavigateToSessionPage(this NavigationManager navigationManager, string projectId, string sessionId)
    {
      var path = $"project/{projectId}/session/{sessionId}";
      navigationManager.NavigateToRouteConstant(path);
    }

    public static string TrimPath(this string path) => path.TrimStart('/');

    public static void NavigateToRouteConstant(this NavigationManager navigationManager, string path,
      bool removeParameters = true, bool replaceInHistoryStack = false, NavigationOptions? options = null)
    {
      var trimmedPath = TrimPath(path);
    
      if(removeParameters)
        RemoveRouteParameters(ref trimmedPath);
    
      if (options != null)
        navigationManager.NavigateTo(trimmedPath.TrimPath(), options.Value);

      else
        navigationManager.NavigateTo(trimmedPath.TrimPath(), false, replaceInHistoryStack);
    }
  
    /// <summary>
    /// Matches one optional whitespace character followed by a braced segment. For example,
    /// project/{id:guid}/edit becomes project//edit, because only the braces and their contents are
    /// removed and the surrounding slashes stay.
    /// </summary>
    [GeneratedRegex(@"\s?\{[^}]+\}")]
    private static partial Regex RouteParametersRegex();
    private static void RemoveRouteParameters(ref string path)
    {
      var regex = RouteParametersRegex();
      path = regex.Replace(path, "");
    }
  }
}
