/*
 * Shared Ant Design values: a notification duration, a selector and two input class names.
 */
namespace SharedFrontend.Constants;

public static class AntDesignConstants
{
    public const int NotificationDuration = 7;
    
    /// <summary>
    /// This selector matches textarea elements that carry the ant-input class.
    /// </summary>
    public const string TextAreaSelector = "textarea.ant-input";
    public const string InputLargeClass = "ant-input-lg";
    public const string InputBorderlessClass = "ant-input-borderless";
}
