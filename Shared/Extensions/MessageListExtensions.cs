using Shared.Enums;
using Shared.ViewModels.Message;

namespace Shared.Extensions;

public static class MessageListExtensions
{
    /// <summary>
    /// The nearest system message before index, or null.
    /// </summary>
    public static MessageV2ViewModel? GetPreviousSystemMessage(this IList<MessageV2ViewModel> messages, int index)
    {
        for (var i = Math.Min(index, messages.Count) - 1; i >= 0; i--)
        {
            if (messages[i].Sender == Sender.System)
                return messages[i];
        }

        return null;
    }

    public static MessageV2ViewModel? GetNextMessage(this IList<MessageV2ViewModel> messages, int index)
    {
        return index + 1 < messages.Count ? messages[index + 1] : null;
    }

    /// <summary>
    /// The tail and avatar go on the last bubble of a run by one sender. While a system message
    /// loads, the last message's run goes on into the loading card when that one is the system's.
    /// An admin app shows the transcript as it is, with no message loading after it.
    /// </summary>
    public static bool ShowTailForMessage(this IList<MessageV2ViewModel> messages, MessageV2ViewModel message, int index,
        AppType appType, bool systemMessageLoading)
    {
        var next = messages.GetNextMessage(index);
        if (next is not null)
            return next.Sender != message.Sender;

        return !(systemMessageLoading && appType == AppType.Participant && message.Sender == Sender.System);
    }
}
