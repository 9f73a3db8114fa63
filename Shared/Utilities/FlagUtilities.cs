using Shared.API;
using Shared.ViewModels.Message;

namespace Shared.Utilities;

public static class FlagUtilities
{
    public static FlaggedMessageRequest GenerateRequest(MessageV2ViewModel message, string? reason, string? details)
    {
        return new FlaggedMessageRequest
        {
            MessageV2Id = message.MessageV2Id,
            Reason = reason,
            ReasonDetails = details
        };
    }

    /// <summary>
    /// The flag as it is shown locally until the message is loaded again from the server.
    /// </summary>
    public static FlaggedMessageViewModel GenerateDummyViewModel(MessageV2ViewModel message, FlaggedMessageRequest request)
    {
        return new FlaggedMessageViewModel
        {
            MessageV2Id = message.MessageV2Id,
            Reason = request.Reason,
            ReasonDetails = request.ReasonDetails,
            CreatedAt = DateTime.UtcNow
        };
    }
}
