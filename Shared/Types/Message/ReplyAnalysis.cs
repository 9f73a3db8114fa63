namespace Shared.Types.Message;

public class ParticipantReplyAnalysis
{
    /// <summary>
    /// Either analysis may be null, and code reading them must check each.
    /// </summary>
    public FollowUpAnalysis? FollowUpAnalysis { get; set; }
    public AttentionCheckAnalysis? AttentionCheckAnalysis { get; set; }
}

public class FollowUpAnalysis
{
    public bool ShouldFollowUp { get; set; }
    public bool ShouldGetFlagged { get; set; }
    public int FinalScore { get; set; }
    public int ConfiguredThreshold { get; set; }
    /// <summary>
    /// Category name to score, for example Relevance 80 and Depth 40.
    /// </summary>
    public Dictionary<string, int> IndividualCategoryScores { get; set; } = [];
    public string? Reason { get; set; }
}

public class AttentionCheckAnalysis
{
    public bool PassedAttentionCheck { get; set; }
    /// <summary>
    /// Nullable, unlike the follow-up FinalScore, so the attention check can come without a score.
    /// </summary>
    public int? FinalScore { get; set; }
    public int ConfiguredThreshold { get; set; }
    public Dictionary<string, int> IndividualCategoryScores { get; set; } = [];
}
