/*
 * Renders one interview message as a card and collects the participant's answer to it, either as
 * free text, as checkbox choices or as a single radio choice. The answer can also be a request for
 * clarification. The private fields hold the in-progress answer. OnParametersSet reloads them from
 * CachedReply and CachedClarify, the render methods bind them to the inputs, and HandleReply or
 * HandleClarify packages them into a request for the parent's callbacks. The
 * _isRequestingClarification flag switches the whole layout between answering and asking for
 * clarification, and after each render a JS call adjusts the clarification text area's classes.
 */
using System.Linq.Expressions;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Shared.API.Participant.Session;
using Shared.Enums;
using Shared.Extensions;
using Shared.Extensions.Selectors;
using Shared.ViewModels;
using Shared.ViewModels.Message;
using SharedFrontend.Enums;

namespace SharedFrontend.Components;

public class MessageWithInput : BaseComponent
{
    /// <summary>
    /// Used both as the wrapper class of the clarification text area (through ToClassName) and as
    /// the selector passed to the JS call. Changing it here keeps the two in step.
    /// </summary>
    private const string ClarifyTextAreaSelector = ".clarify-textarea";

    /// <summary>
    /// Turned on by the clarify button or by a cached clarification, and turned off only by the
    /// back-arrow button. While on, the selection groups are disabled, the text input and its reply
    /// button are hidden, and the card uses the clarification variant.
    /// </summary>
    private bool _isRequestingClarification;

    private string _textValue = "";
    private string _requestForClarificationTextValue = "";
    /// <summary>
    /// Selected option ids for the checkbox group. Starts empty so that Any() and Contains() work
    /// before any choice is made.
    /// </summary>
    private string[] _checkboxValues = Array.Empty<string>();
    /// <summary>
    /// The selected option id for the radio group, where an empty string means nothing is chosen.
    /// </summary>
    private string _radioValue = "";

    [Inject] private IConfiguration Configuration { get; set; } = default!;

    [Parameter, EditorRequired] public required MessageV2ViewModel Model { get; set; }

    [Parameter, EditorRequired] public EventCallback<ReplyRequest> OnReply { get; set; }
    [Parameter, EditorRequired] public EventCallback<ClarifyRequest> OnClarify { get; set; }
    [Parameter, EditorRequired] public ReplyRequest? CachedReply { get; set; }
    [Parameter, EditorRequired] public ClarifyRequest? CachedClarify { get; set; }

    [Parameter] public bool HasError { get; set; }
    [Parameter] public bool NeedsRegeneration { get; set; }
    [Parameter] public string? AdditionalClasses { get; set; }
    [Parameter] public bool HideReplyButton { get; set; }
    [Parameter] public bool DisableInput { get; set; }
    [Parameter] public bool HideClarifyButton { get; set; }
    [Parameter] public bool AutoFocus { get; set; } = true;

    /// <summary>
    /// A selection question that has no options yet still counts as select input. The input row
    /// then shows a placeholder line in place of an empty text box.
    /// </summary>
    private bool IsSelectPromptWithNoOptions =>
        Model.MessagePromptType == PromptType.Selection &&
        Model.ConversationPart == ConversationPart.Question &&
        !Model.Options.Any();

    /// <summary>
    /// Messages carrying this fixed id get no action bar, so neither the action bar nor the clarify
    /// button is shown for them.
    /// </summary>
    private bool IsDemoMessage => Model.MessageV2Id == "DummyMessageId";

    /// <summary>
    /// Free text applies only to question parts without options. Any options present switch the
    /// input to selection.
    /// </summary>
    private bool IsTextInput => Model.ConversationPart.IsQuestion() && !Model.Options.Any();

    private bool IsSelectInput => Model.Options.Any() || IsSelectPromptWithNoOptions;

    /// <summary>
    /// More than one choosable option selects the checkbox group, and one or fewer selects the
    /// radio group.
    /// </summary>
    private bool IsSelectManyVariant => Model.ChoosableOptions > 1;

    private bool CanParticipantSendReply
    {
        get
        {
            // Introduction and end-of-interview messages need no answer, so the reply is always
            // allowed for them even with every input empty.
            var noreply =
                Model.ConversationPart == ConversationPart.EndInterview ||
                Model.ConversationPart == ConversationPart.Introduction;

            var anyChecks = _checkboxValues.Any();

            // String.Any() treats the string as a sequence of chars, so any non-empty radio value
            // counts as an answer.
            var anyRadios = _radioValue.Any();

            var anyText = !string.IsNullOrWhiteSpace(_textValue);

            // For a question with blank text and no selection this is false, and HandleReply then
            // sends nothing.
            return noreply || anyChecks || anyRadios || anyText;
        }
    }

    /// <summary>
    /// A clarification is sent only in clarification mode, with non-blank text, on a question part.
    /// </summary>
    private bool CanParticipantSendClarifyRequest =>
        _isRequestingClarification &&
        !string.IsNullOrWhiteSpace(_requestForClarificationTextValue) &&
        Model.ConversationPart.IsQuestion();

    /// <summary>
    /// Select groups stay visible but disabled during clarification, while the text box is removed
    /// entirely.
    /// </summary>
    private bool ShowInput => IsSelectInput || (IsTextInput && !_isRequestingClarification);

    /// <summary>
    /// Drops the vertical gap between options while clarifying.
    /// </summary>
    private string SelectGroupClasses => $"flex flex-col {(_isRequestingClarification ? "" : "gap-y-2")}";

    private string ReplyTooltip => Model.ConversationPart != ConversationPart.Introduction
        ? "Send message"
        : "Continue";

    private MessageVariant Variant => !_isRequestingClarification
        ? MessageVariant.Regular
        : MessageVariant.RequestForClarification;

    /// <summary>
    /// The button is shown only on question parts that are neither summaries nor conclusion
    /// prompts, when not already clarifying and not hidden by the parent.
    /// </summary>
    private bool ShowClarifyButton =>
        Model.MessagePromptType != PromptType.Conclusion &&
        Model.ConversationPart != ConversationPart.Summary &&
        Model.ConversationPart.IsQuestion() &&
        !_isRequestingClarification &&
        !HideClarifyButton;

    /// <summary>
    /// Runs after every render, not just the first. The clarification text area can appear on any
    /// later render once the flag flips.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await OverrideClarifyAntInputClasses();
    }

    /// <summary>
    /// Runs whenever the parent supplies parameters, so local answer state is overwritten from the
    /// cache each time. A null CachedReply resets the active input to empty. For example, a radio
    /// question with CachedReply.Choices ["b"] restores "b" as the selection.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (IsSelectInput)
        {
            if (IsSelectManyVariant)
            {
                // The null-forgiving operator assumes Choices is set whenever CachedReply is not
                // null.
                _checkboxValues = CachedReply?.Choices!.ToArray() ?? Array.Empty<string>();
            }
            else
            {
                _radioValue = CachedReply?.Choices!.FirstOrDefault() ?? "";
            }
        }
        else
        {
            _textValue = CachedReply?.Text ?? "";
        }

        // A cached clarification only switches clarification mode on. A null CachedClarify leaves
        // the current flag and text as they were.
        if (CachedClarify is not null)
        {
            _requestForClarificationTextValue = CachedClarify.Text;
            _isRequestingClarification = true;
        }
    }

    /// <summary>
    /// Wired to the reply button. It silently ignores clicks when CanParticipantSendReply is false.
    /// </summary>
    private async Task HandleReply()
    {
        if (CanParticipantSendReply)
        {
            var request = GetReplyRequest();

            await OnReply.InvokeAsync(request);
        }
    }

    private async Task HandleClarify()
    {
        if (CanParticipantSendClarifyRequest)
        {
            await OnClarify.InvokeAsync(GetClarifyRequest());
        }
    }

    /// <summary>
    /// Builds the reply from whichever input applies, always tagged with this message's id so the
    /// receiver knows what is being answered.
    /// </summary>
    private ReplyRequest GetReplyRequest()
    {
        var reply = new ReplyRequest
        {
            PreviousMessageId = Model.MessageV2Id
        };

        // Choices are used only when real options exist. A selection prompt without options falls
        // through to the text branch.
        if (Model.Options.Any())
        {
            if (IsSelectManyVariant)
            {
                reply.Choices.AddRange(_checkboxValues);
            }
            else
            {
                reply.Choices.Add(_radioValue);
            }
        }
        else if (Model.ConversationPart != ConversationPart.Introduction)
        {
            reply.Text = _textValue;
        }

        return reply;
    }

    private ClarifyRequest GetClarifyRequest() => new()
    {
        PreviousMessageId = Model.MessageV2Id,
        Text = _requestForClarificationTextValue
    };

    private RenderFragment SelectMany()
    {
        return builder =>
        {
            builder.OpenComponent<CheckboxGroup>(0);
            builder.AddAttribute(1, "Disabled", _isRequestingClarification || DisableInput);
            builder.AddAttribute(2, "Style", "display:flex");
            builder.AddAttribute(3, "Class", SelectGroupClasses);
            builder.AddAttribute(4, "Value", _checkboxValues);
            // Creating the callback with this as receiver makes this component re-render after
            // each change, so dependent state is recomputed.
            builder.AddAttribute(5, "ValueChanged",
                EventCallback.Factory.Create<string[]>(this, values => _checkboxValues = values));
            builder.AddAttribute(6, "ValueExpression", (Expression<Func<string[]>>)(() => _checkboxValues));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(groupBuilder =>
            {
                // Every checkbox reuses sequence numbers 8 to 13. That is allowed because the
                // numbers identify the source position within the loop, not each instance.
                foreach (var option in Model.Options)
                {
                    groupBuilder.OpenComponent<Checkbox>(8);
                    // The option id is the checkbox label, which the group reports back in its
                    // value array, while the visible text comes from ChildContent.
                    groupBuilder.AddAttribute(9, "Label", option.OptionId);
                    groupBuilder.AddAttribute(10, "Class",
                        Selectors.ParticipantSessionSelectors.SelectOption(option.OptionId).ToClassName());
                    groupBuilder.AddAttribute(11, "Checked", _checkboxValues.Contains(option.OptionId));
                    groupBuilder.AddAttribute(12, "ChildContent",
                        (RenderFragment)(textBuilder => textBuilder.AddContent(13, option.Text)));
                    groupBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };
    }

    /// <summary>
    /// Same structure as SelectMany, but with a radio group that binds a single string.
    /// </summary>
    private RenderFragment SingleSelect()
    {
        return builder =>
        {
            builder.OpenComponent<RadioGroup<string>>(0);
            builder.AddAttribute(1, "Disabled", _isRequestingClarification || DisableInput);
            builder.AddAttribute(2, "Style", "display:flex");
            builder.AddAttribute(3, "Class", SelectGroupClasses);
            builder.AddAttribute(4, "Value", _radioValue);
            builder.AddAttribute(5, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _radioValue = value));
            builder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => _radioValue));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(groupBuilder =>
            {
                foreach (var option in Model.Options)
                {
                    groupBuilder.OpenComponent<Radio<string>>(8);
                    groupBuilder.AddAttribute(9, "Value", option.OptionId);
                    groupBuilder.AddAttribute(10, "Class",
                        Selectors.ParticipantSessionSelectors.SelectOption(option.OptionId).ToClassName());
                    groupBuilder.AddAttribute(11, "ChildContent",
                        (RenderFragment)(textBuilder => textBuilder.AddContent(12, option.Text)));
                    groupBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };
    }

    private async Task OverrideClarifyAntInputClasses()
    {
        // for some reason setting the class on the TextArea only applies it to the outermost element.
        // this means for the text area we have to bring the class down
        await JS.InvokeVoidAsync("interview_gpt.addClassesToElementChild",
            ClarifyTextAreaSelector,
            "textarea.ant-input",
            "ant-input-borderless");
    }


    #region Render Methods

    /// <summary>
    /// Wraps everything in a FullWidthMessageCard whose variant follows clarification mode. The
    /// card's classes combine a per-message selector with the parent's extra classes, and a null
    /// AdditionalClasses leaves just a trailing space.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FullWidthMessageCard>(0);
        builder.AddAttribute(1, "Variant", Variant);
        builder.AddAttribute(2, "HasError", HasError);
        builder.AddAttribute(3, "NeedsRegeneration", NeedsRegeneration);
        builder.AddAttribute(4, "AdditionalClasses",
            Selectors.ParticipantSessionSelectors.MessageId(Model.MessageV2Id).ToClassName() + " " + AdditionalClasses);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderCardContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out up to three rows. The first holds the prompt, the message text and the action bar,
    /// plus a side reply button for introduction and end messages. The second is the answer input,
    /// and the third is the clarification box, which appears only while clarifying.
    /// </summary>
    private void RenderCardContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col sm:flex-row gap-4 sm:justify-between");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-y-2 w-full");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex flex-col gap-y-3");
        // Multimedia prompts show the image, or a placeholder when the URL is empty. Other prompts
        // show the placeholder only when their text is empty. The text element below is rendered
        // in both cases.
        if (Model.MessagePromptType == PromptType.Multimedia)
        {
            if (string.IsNullOrEmpty(Model.MediaUrl))
            {
                builder.AddContent(6, RenderEmptyPrompt());
            }
            else
            {
                builder.OpenComponent<AntDesign.Image>(7);
                builder.AddAttribute(8, "Width", "240px");
                builder.AddAttribute(9, "Src", Model.MediaUrl);
                builder.AddAttribute(10, "Alt", "An image that the researcher would like you to see");
                builder.CloseComponent();
            }
        }
        else if (string.IsNullOrEmpty(Model.Text))
        {
            builder.AddContent(11, RenderEmptyPrompt());
        }

        builder.OpenComponent<MessageTextElement>(12);
        builder.AddAttribute(13, "Variant", Variant);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(15, Model.Text)));
        builder.CloseComponent();
        builder.CloseElement();

        if (!IsDemoMessage)
        {
            builder.OpenComponent<MessageActionBar>(16);
            builder.AddAttribute(17, "Model", Model);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(barBuilder =>
                barBuilder.AddContent(19, ShowClarifyButton ? RenderClarifyButton() : null)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        // Introduction and end-of-interview messages have no input row, so their reply button sits
        // beside the prompt.
        if (!HideReplyButton &&
            (Model.ConversationPart == ConversationPart.Introduction ||
             Model.ConversationPart == ConversationPart.EndInterview))
        {
            builder.AddContent(20, RenderReplyButton());
        }

        builder.CloseElement();

        if (ShowInput)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "flex flex-col sm:flex-row gap-4 sm:justify-between");
            if (IsSelectInput)
            {
                if (!Model.Options.Any())
                {
                    builder.AddMarkupContent(23,
                        "<span class=\"cr-text-tertiary italic\">Your options will be displayed here.</span>");
                }

                if (IsSelectManyVariant)
                {
                    builder.AddContent(24, SelectMany());
                }
                else
                {
                    builder.AddContent(25, SingleSelect());
                }
            }
            else if (!_isRequestingClarification)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "w-full " + ".message-textarea-container".ToClassName());
                builder.OpenComponent<TextArea>(28);
                builder.AddAttribute(29, "Placeholder", "Type your response here");
                builder.AddAttribute(30, "Rows", 1u);
                builder.AddAttribute(31, "MaxRows", 12u);
                // BindOnInput updates _textValue on every keystroke. This extra StateHasChanged
                // call also re-renders on change events.
                builder.AddAttribute(32, "OnChange",
                    EventCallback.Factory.Create<string>(this, async () => await InvokeAsync(StateHasChanged)));
                builder.AddAttribute(33, "BindOnInput", true);
                builder.AddAttribute(34, "AutoFocus", AutoFocus);
                builder.AddAttribute(35, "AutoSize", true);
                // Both text areas take their length limit from configuration, so the limit is the
                // same for answers and clarifications.
                builder.AddAttribute(36, "MaxLength", Configuration.GetMaxMessageCharacterLimit());
                builder.AddAttribute(37, "ShowCount", true);
                builder.AddAttribute(38, "Disabled", DisableInput);
                builder.AddAttribute(39, "Value", _textValue);
                builder.AddAttribute(40, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => _textValue = value));
                builder.AddAttribute(41, "ValueExpression", (Expression<Func<string>>)(() => _textValue));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The reply button follows the input here. It also appears beside selection groups,
            // and is hidden while clarifying.
            if (!_isRequestingClarification && !HideReplyButton)
            {
                builder.AddContent(42, RenderReplyButton());
            }

            builder.CloseElement();
        }

        if (_isRequestingClarification)
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class",
                "flex gap-x-2 items-center border-t cr-border-secondary pt-4 " + ".clarification-container".ToClassName());

            builder.OpenComponent<Tooltip>(45);
            builder.AddAttribute(46, "Title", "Back to question");
            // The tooltip's Unbound fragment receives a ForwardRef that the button must hand back
            // through RefBack so the tooltip can attach to it. The nested builder starts its
            // sequence numbers again at 0.
            builder.AddAttribute(47, "Unbound", (RenderFragment<ForwardRef>)(tooltipContext => buttonBuilder =>
            {
                buttonBuilder.OpenComponent<Button>(0);
                buttonBuilder.AddAttribute(1, "RefBack", tooltipContext);
                // Leaving clarification mode keeps _requestForClarificationTextValue, so reopening
                // the box shows the earlier draft.
                buttonBuilder.AddAttribute(2, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => _isRequestingClarification = false));
                buttonBuilder.AddAttribute(3, "Type", ButtonType.Text);
                buttonBuilder.AddAttribute(4, "Size", ButtonSize.Large);
                buttonBuilder.AddAttribute(5, "Class", "group self-start " + ".clarification-back-arrow".ToClassName());
                buttonBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<Icon>(7);
                    iconBuilder.AddAttribute(8, "Name", "arrow-left");
                    iconBuilder.AddAttribute(9, "AdditionalClasses", "cr-text-info group-hover:cr-text-info-hover");
                    iconBuilder.CloseComponent();
                }));
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(48, "div");
            // This wrapper class is the one targeted by OverrideClarifyAntInputClasses.
            builder.AddAttribute(49, "class", ClarifyTextAreaSelector.ToClassName() + " w-full");
            builder.OpenComponent<TextArea>(50);
            builder.AddAttribute(51, "Placeholder", "How can I clarify this question for you?");
            builder.AddAttribute(52, "Rows", 1u);
            builder.AddAttribute(53, "MaxRows", 12u);
            builder.AddAttribute(54, "BindOnInput", true);
            // The clarification box always grabs focus when it opens, regardless of the AutoFocus
            // parameter, which applies only to the answer text box.
            builder.AddAttribute(55, "AutoFocus", true);
            builder.AddAttribute(56, "AutoSize", true);
            builder.AddAttribute(57, "MaxLength", Configuration.GetMaxMessageCharacterLimit());
            builder.AddAttribute(58, "Value", _requestForClarificationTextValue);
            builder.AddAttribute(59, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _requestForClarificationTextValue = value));
            builder.AddAttribute(60, "ValueExpression",
                (Expression<Func<string>>)(() => _requestForClarificationTextValue));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<Tooltip>(61);
            builder.AddAttribute(62, "Title", "Ask for clarification");
            builder.AddAttribute(63, "Unbound", (RenderFragment<ForwardRef>)(tooltipContext => buttonBuilder =>
            {
                buttonBuilder.OpenComponent<Button>(0);
                buttonBuilder.AddAttribute(1, "RefBack", tooltipContext);
                buttonBuilder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClarify));
                buttonBuilder.AddAttribute(3, "Type", ButtonType.Text);
                buttonBuilder.AddAttribute(4, "Size", ButtonSize.Large);
                buttonBuilder.AddAttribute(5, "Class", "group self-end " + ".send-clarification-button".ToClassName());
                // Because ValueChanged re-renders this component, the disabled state and icon
                // colour track the clarification text as it is typed.
                buttonBuilder.AddAttribute(6, "Disabled", !CanParticipantSendClarifyRequest);
                buttonBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<Icon>(8);
                    iconBuilder.AddAttribute(9, "Name", "paper-plane");
                    iconBuilder.AddAttribute(10, "AdditionalClasses", CanParticipantSendClarifyRequest
                        ? "cr-text-info group-hover:cr-text-info-hover"
                        : "cr-text-quaternary");
                    iconBuilder.CloseComponent();
                }));
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Placeholder shown in place of prompt content that has not been written yet. Its wording
    /// comes from EmptyPromptText.
    /// </summary>
    private RenderFragment RenderEmptyPrompt() => builder =>
    {
        builder.OpenComponent<MessageTextElement>(0);
        builder.AddAttribute(1, "Variant", Variant);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.OpenElement(3, "span");
            textBuilder.AddAttribute(4, "class", "cr-text-tertiary italic");
            textBuilder.AddContent(5, EmptyPromptText(Model));
            textBuilder.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The reply button is disabled only by DisableInput. An empty answer is instead caught in
    /// HandleReply.
    /// </summary>
    private RenderFragment RenderReplyButton() => builder =>
    {
        builder.OpenComponent<Tooltip>(0);
        builder.AddAttribute(1, "Title", ReplyTooltip);
        builder.AddAttribute(2, "Unbound", (RenderFragment<ForwardRef>)(tooltipContext => buttonBuilder =>
        {
            buttonBuilder.OpenComponent<Button>(3);
            buttonBuilder.AddAttribute(4, "RefBack", tooltipContext);
            buttonBuilder.AddAttribute(5, "Type", ButtonType.Primary);
            buttonBuilder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleReply));
            buttonBuilder.AddAttribute(7, "Class",
                "sm:self-end " + Selectors.ModelViewSessionSelectors.SurveyActionButton.ToClassName());
            buttonBuilder.AddAttribute(8, "Disabled", DisableInput);
            buttonBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<Icon>(10);
                iconBuilder.AddAttribute(11, "Name", "arrow-right");
                iconBuilder.CloseComponent();
            }));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Only switches the component into clarification mode. Nothing is sent until the paper-plane
    /// button calls HandleClarify.
    /// </summary>
    private RenderFragment RenderClarifyButton() => builder =>
    {
        builder.OpenComponent<Tooltip>(0);
        builder.AddAttribute(1, "Title", "Need help clarifying this question?");
        builder.AddAttribute(2, "Unbound", (RenderFragment<ForwardRef>)(tooltipContext => buttonBuilder =>
        {
            buttonBuilder.OpenComponent<Button>(3);
            buttonBuilder.AddAttribute(4, "RefBack", tooltipContext);
            buttonBuilder.AddAttribute(5, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => _isRequestingClarification = true));
            buttonBuilder.AddAttribute(6, "Type", ButtonType.Text);
            buttonBuilder.AddAttribute(7, "Class", "group");
            buttonBuilder.AddAttribute(8, "Size", ButtonSize.Small);
            buttonBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<Icon>(10);
                iconBuilder.AddAttribute(11, "Name", "messages-question");
                iconBuilder.AddAttribute(12, "Size", "sm");
                iconBuilder.AddAttribute(13, "AdditionalClasses",
                    $"cr-text-secondary group-hover:cr-text-info-hover {Selectors.ModelViewSessionSelectors.ShowClarifyInputButton.ToClassName()}");
                iconBuilder.CloseComponent();
            }));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Prompt types without their own entry, such as conclusions, fall to the default text.
    /// </summary>
    private string EmptyPromptText(MessageV2ViewModel model) => model.MessagePromptType switch
    {
        PromptType.Multimedia => "Your image will be displayed here.",
        PromptType.OpenEnded => "Your open ended question will be displayed here.",
        PromptType.Selection => "Your multi-choice question will be displayed here.",
        PromptType.Instruction => "Your instructions will be displayed here.",
        _ => "Select a question to preview."
    };

    #endregion
}
