/*
 * Exposes functions in the JavaScript interview_gpt namespace as typed extension methods on
 * IJSRuntime, covering scrolling, analytics user identification, dark mode, URL changes, image
 * preview and browser permission checks. Most methods only forward their arguments.
 * ScrollToTopOfScrollingContainer builds on ScrollToElement, CreateAudioPlayer constructs and
 * initializes an AudioPlayer before returning it, and GetPermissionStatusAsync maps the string the
 * script returns onto PermissionStatus.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shared.Extensions;
using SharedFrontend.Components.Speech;

namespace SharedFrontend.Extensions
{
  public static class JSRuntimeExtensions
  {
    public static async Task ScrollElementIntoView(this IJSRuntime js, string selector, bool alignToTop = true)
    {
      await js.InvokeVoidAsync("interview_gpt.scrollElementIntoView", selector, alignToTop);
    }

    public static async Task IdentifyUserForHotjarAsync(this IJSRuntime js, string userId, object? userAttributes = null)
    {
      await js.InvokeVoidAsync("interview_gpt.identifyUserForHotjar", userId, userAttributes);
    }

    public static async Task IdentifyUserForClarityAsync(this IJSRuntime js, string userId, object? userAttributes = null)
    {
      await js.InvokeVoidAsync("interview_gpt.identifyUserForClarity", userId, userAttributes);
    }

    public static async Task ScrollToTopOfScrollingContainer(this IJSRuntime js)
    {
      await js.ScrollToElement("scrolling-container".ToDomIdSelector(), 0, 0);
    }
    
    public static async Task ScrollToElement(this IJSRuntime js, string selector, int x, int y)
    {
      await js.InvokeVoidAsync("interview_gpt.elementScroll", selector, x, y);
    }

    public static async Task SetDarkModeOnBodyElement(this IJSRuntime js, bool isDarkMode)
    {
      await js.InvokeVoidAsync("interview_gpt.setDarkModeOnBodyElement", isDarkMode);
    }

    public static async Task ChangeBrowserUrl(this IJSRuntime js, string url)
    {
      await js.InvokeVoidAsync("interview_gpt.changeBrowserUrl", url);
    }

    public static async Task PreviewImage(this IJSRuntime js, ElementReference inputElement,
      ElementReference imageElement)
    {
      await js.InvokeVoidAsync("interview_gpt.previewImage", inputElement, imageElement);
    }

    public static async Task<AudioPlayer> CreateAudioPlayer<TValue>(
      this IJSRuntime jsRuntime, 
      AudioPlayerOptions<TValue> options) where TValue : class
    {
      var audioPlayer = new AudioPlayer(jsRuntime);
      // The player is returned only after initialization completes; if initialization throws, the
      // exception propagates and no player is returned.
      await audioPlayer.InitializeAudioPlayerAsync(options);

      return audioPlayer;
    }

    public static class PermissionConstants
    {
      public const string Microphone = "microphone";
    }

    public enum PermissionStatus
    {
      Granted,
      Denied,
      Prompt
    }

    public static async Task<PermissionStatus?> GetPermissionStatusAsync(this IJSRuntime jsRuntime, string permissionName, object? dotNetObjectReference = null, bool setupCallback = false)
    {
      // A single anonymous object is passed, so its member names (name, dotNetObjectReference,
      // setupCallback) become the property names the script receives.
      var result = await jsRuntime.InvokeAsync<string?>("interview_gpt.checkPermission", new {
        name = permissionName,
        dotNetObjectReference,
        setupCallback 
      });

      // A null result from the script yields a null status rather than any enum value.
      if (result == null)
        return null;

      // The parse ignores case, so a result of "granted" or "GRANTED" maps to Granted.
      Enum.TryParse(result, true, out PermissionStatus permissionStatus);

      return permissionStatus;
    }

    public static async Task GoBackToPreviousPage(this IJSRuntime js)
    {
      await js.InvokeVoidAsync("interview_gpt.goBackToPreviousPage");
    }
  }
}
