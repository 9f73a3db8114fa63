/*
 * Decides how one chat message renders: text, answer options or both, which options count as
 * chosen, and whether analysis panels or a loading state appear. Participant replies take their
 * option list from the preceding system prompt, and a prompt hides its options when the next reply
 * already shows them.
 */
using Microsoft.AspNetCore.Components;
using Shared.Enums;
using Shared.ViewModels;
using Shared.ViewModels.Message;

namespace SharedFrontend.Components;

public partial class Message
{
    [Parameter]
    [EditorRequired]
    public MessageV2ViewModel Model { get; set; } = default!;

    [Parameter]
    [EditorRequired]
    public MessageV2ViewModel PreviousSystemMessage { get; set; } = default!;
    
    [Parameter]
    [EditorRequired]
    public MessageV2ViewModel NextMessage { get; set; } = default!;

    [Parameter]
    [EditorRequired]
    public bool ShowTail { get; set; }
    
    [Parameter]
    [EditorRequired]
    public SystemInterviewMode SystemInterviewMode { get; set; }

    [Parameter]
    public string AdditionalClasses { get; set; } = default!;

    [Parameter]
    public bool IsAttentionCheckMessage { get; set; }

    [Parameter]
    public bool IsQuote { get; set; }
    
    [Parameter]
    public RenderFragment ExtraData { get; set; } = default!;

    /// <summary>
    /// A message carrying the literal id "TentativeMessageId" is treated as still loading.
    /// </summary>
    private bool MessageIsLoading => Model.MessageV2Id == "TentativeMessageId";
    
    /// <summary>
    /// System messages always show text; participant messages show text only when their options are
    /// not shown.
    /// </summary>
    private bool ShouldShowText => Model.Sender == Sender.System || ShouldShowOptions() == false;
    private bool ShouldShowFollowUpAnalysis => Model.AdminMetadata?.Metadata.ParticipantReplyAnalysis?.FollowUpAnalysis != null;
    private bool ShouldShowAttentionCheckAnalysis => Model.AdminMetadata?.Metadata.ParticipantReplyAnalysis?.AttentionCheckAnalysis != null;
    
    private List<OptionViewModel> PromptOptions
    {
        get
        {
            if (Model.Sender != Sender.System)
            {
                return PreviousSystemMessage.Options;
            }
            
            return Model.Options;
        }
    }
    

    /// <summary>
    /// Compares by OptionId, so a prompt option counts as chosen when the participant reply lists
    /// an option with the same id.
    /// </summary>
    private bool WasOptionSelected(OptionViewModel option)
    {
        return Model.Sender == Sender.Participant && Model.Options.Any(o => o.OptionId == option.OptionId);
    }
    
    private bool ShouldShowOptions()
    {
        bool thisMessageIsParticipantWithOptions = Model.Sender == Sender.Participant
                   && Model.Options.Any();
        bool thisMessageIsSystemWithOptions = Model.Sender == Sender.System
                                                 && Model.Options.Any();
        bool nextMessageIsParticipantWithOptions = NextMessage?.Sender == Sender.Participant
                    && NextMessage.Options.Any();
        
        // Example: a prompt with options followed by a reply with options gives false for the
        // prompt and true for the reply, so options appear once; a null NextMessage counts as no
        // reply with options.
        return thisMessageIsParticipantWithOptions || (thisMessageIsSystemWithOptions && nextMessageIsParticipantWithOptions == false);
    }
}
