using Shared.Enums;

namespace Shared.Extensions;

public static class ConversationPartExtensions
{
    /// <summary>
    /// A summary asks the participant to confirm it, so it takes an answer like a question.
    /// </summary>
    public static bool IsQuestion(this ConversationPart part) => part is ConversationPart.Question or ConversationPart.Summary;
}
