/*
 * Opens an AntDesign notification built from the given settings and returns its key, which is
 * either the supplied key or a new GUID string. Click and close callbacks are wrapped so that each
 * one receives that key.
 */
using AntDesign;
using SharedFrontend.Constants;

namespace SharedFrontend.Extensions;

public static class NotificationExtensions
{
  public static async Task<string> Display(this NotificationService notification
    , string message, string? description = null, double duration = AntDesignConstants.NotificationDuration
    , NotificationPlacement placement = NotificationPlacement.BottomRight
    , NotificationType type = NotificationType.None, Action<string>? clickAction = null, Action<string>? closeAction = null,
    string? key = null)
  {
    var config = GetConfig(message, description, duration, placement, type, clickAction, closeAction, key);

    await notification.Open(config);

    // The key is returned only after Open has completed.
    return config.Key;
  }
  
  private static NotificationConfig GetConfig(
    string message,
    string? description = null,
    double duration = AntDesignConstants.NotificationDuration,
    NotificationPlacement placement = NotificationPlacement.BottomRight,
    NotificationType type = NotificationType.None,
    Action<string>? clickAction = null,
    Action<string>? closeAction = null,
    string? key = null
  )
  {
    var config = new NotificationConfig
    {
      Message = message,
      Description = description,
      Duration = duration,
      Placement = placement,
      Key = key ?? Guid.NewGuid().ToString(),
      NotificationType = type
    };

    // The lambdas read config.Key when the event fires, and by then it holds the resolved key, so
    // the callback never receives null.
    if (clickAction != null)
      config.OnClick += () => clickAction(config.Key);

    if (closeAction != null)
      config.OnClose += () => closeAction(config.Key);

    return config;
  }
}
