/*
 * Kinds of message. Regular is the first member, so it is the default value of the enum.
 */
namespace SharedFrontend.Enums;

public enum MessageVariant
{
    Regular,
    RequestForClarification
}
