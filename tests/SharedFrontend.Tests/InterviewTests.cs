/*
 * Checks the interview transcript components with bUnit. SessionMessages renders a whole message
 * list, MessageWithInput takes one question's reply or clarification, and MessageActionBar flags a
 * message through the API. Both render helpers wire OnReply and OnClarify to lists on the test
 * instance, so each test asserts on what those callbacks received rather than on component state.
 * Messages come from the Messages builders, whose option ids follow "{message id}-o{n}"; selectors
 * such as .select-option-m2-o2 are built from those ids. The flag tests queue responses on the
 * shared FakeApi before rendering and then read the recorded requests.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Components;
using Shared.API.Participant.Session;
using Shared.Enums;
using Shared.ViewModels.Message;
using SharedFrontend.Components;
using static SharedFrontend.Tests.Messages;

namespace SharedFrontend.Tests;

public class InterviewTests : LibraryContext
{
    /// <summary>
    /// xUnit makes a new instance for each test, so these lists start empty every time. Replies and
    /// clarifications are kept apart so a test can show that one action sent nothing of the other
    /// kind.
    /// </summary>
    private readonly List<ReplyRequest> _replies = [];
    private readonly List<ClarifyRequest> _clarifications = [];

    /// <summary>
    /// The loading, streamed and hasError arguments select among the streaming, typing and error
    /// states tested below; streamed is wrapped in a StringBuilder for IncomingMessageText, and the
    /// mode stays Standard throughout.
    /// </summary>
    private IRenderedComponent<SessionMessages> RenderSession(List<MessageV2ViewModel> messages, bool loading = false, string streamed = "", bool hasError = false) =>
        Render<SessionMessages>(p => p
            .Add(c => c.Messages, messages)
            .Add(c => c.OnReply, EventCallback.Factory.Create<ReplyRequest>(this, r => _replies.Add(r)))
            .Add(c => c.OnClarify, EventCallback.Factory.Create<ClarifyRequest>(this, c => _clarifications.Add(c)))
            .Add(c => c.SystemMessageLoading, loading)
            .Add(c => c.HasError, hasError)
            .Add(c => c.IncomingMessageText, new StringBuilder(streamed))
            .Add(c => c.SystemInterviewMode, SystemInterviewMode.Standard));

    /// <summary>
    /// The cached argument stands for a reply kept from earlier. CachedClarify is always null here,
    /// so only restoring a reply is exercised.
    /// </summary>
    private IRenderedComponent<MessageWithInput> RenderInput(MessageV2ViewModel model, ReplyRequest? cached = null) =>
        Render<MessageWithInput>(p => p
            .Add(c => c.Model, model)
            .Add(c => c.OnReply, EventCallback.Factory.Create<ReplyRequest>(this, r => _replies.Add(r)))
            .Add(c => c.OnClarify, EventCallback.Factory.Create<ClarifyRequest>(this, c => _clarifications.Add(c)))
            .Add(c => c.CachedReply, cached)
            .Add(c => c.CachedClarify, null));

    /// <summary>
    /// Enters text in the one AntDesign text area shown, as its binding reports typing (its DOM input
    /// events go through a debounce timer that doesn't run here).
    /// </summary>
    internal static void Type(IRenderedComponent<IComponent> component, string text)
    {
        // FindComponent takes the first TextArea in the render tree and throws when there is none,
        // so the box being typed into must already be shown, as the clarify test ensures by
        // opening it first.
        var area = component.FindComponent<AntDesign.TextArea>().Instance;
        // Running the callback through InvokeAsync puts it on the renderer's dispatcher, like a
        // real event. Wait blocks until the binding and the re-render it causes finish, so the
        // next Find sees the typed value.
        component.InvokeAsync(() => area.ValueChanged.InvokeAsync(text)).Wait();
    }

    [Fact]
    public void Transcript_shows_messages_ticks_answered_options_and_gives_the_last_question_its_input()
    {
        // The options get ids m2-o1 ("Often") and m2-o2 ("Rarely"); the participant message m3
        // below answers with Options[1], which is m2-o2.
        var question = SystemMessage("m2", "How often?", ConversationPart.Question, "Often", "Rarely");
        var filtered = SystemMessage("m4", "hidden");
        // The assertion on the thanks sentence expects the transcript to show that fixed text for
        // a message marked this way.
        filtered.IsEndOfInterviewFoundMessage = true;
        var session = RenderSession([SystemMessage("m1", "Welcome", ConversationPart.Introduction), question,
            Participant("m3", "", question.Options[1]), filtered, SystemMessage("m5", "What else?")]);

        Assert.Contains("Welcome", session.Markup);
        Assert.Contains("Thanks, we've gathered the insights we needed!", session.Markup);
        // The participant message repeats the question's options with only the chosen one ticked:
        // m2-o2 is checked and m2-o1 is not.
        Assert.True(session.Find(".message-m3 .select-option-m2-o2 input").HasAttribute("checked"));
        Assert.False(session.Find(".message-m3 .select-option-m2-o1 input").HasAttribute("checked"));
        // m2 is a question too, yet only m5, the last message, gets an input.
        Assert.Single(session.FindComponents<MessageWithInput>());
        Assert.Equal("m5", session.FindComponent<MessageWithInput>().Instance.Model.MessageV2Id);
    }

    [Fact]
    public void Loading_message_streams_text_or_types_and_shows_an_error()
    {
        var messages = new List<MessageV2ViewModel> { SystemMessage("m1", "Question?"), Participant("m2", "Answer") };

        // Both sessions share one list; one is loading with partly streamed text, the other is
        // loading with nothing streamed and the error flag set.
        var streaming = RenderSession(messages, loading: true, streamed: "Next que");
        var typing = RenderSession(messages, loading: true, hasError: true);

        Assert.Contains("Next que", streaming.Find(".loading-message").TextContent);
        // Streamed text replaces the typing indicator, and an empty stream shows exactly one
        // indicator.
        Assert.Empty(streaming.FindComponents<TypingIndicator>());
        Assert.Single(typing.FindComponents<TypingIndicator>());
        Assert.Contains("Hmm something went wrong", typing.Markup);
    }

    [Fact]
    public void Reply_sends_free_text_and_nothing_while_empty()
    {
        // Without options SystemMessage makes this an OpenEnded prompt, so the reply is free text.
        var input = RenderInput(SystemMessage("m1", "Why?"));

        // A click with an empty box must send no reply at all.
        input.Find(".survey-action-button").Click();
        Assert.Empty(_replies);

        Type(input, "Because");
        input.Find(".survey-action-button").Click();

        var reply = Assert.Single(_replies);
        // PreviousMessageId ties the reply to the question m1 it answers.
        Assert.Equal(("m1", "Because"), (reply.PreviousMessageId, reply.Text));
        Assert.Empty(reply.Choices);
    }

    [Fact]
    public void Reply_sends_one_or_many_choices()
    {
        // The builder sets ChoosableOptions to 1; the second message raises it to 3 so its options
        // take several ticks.
        var single = RenderInput(SystemMessage("m1", "Pick one", ConversationPart.Question, "A", "B"));
        var many = SystemMessage("m2", "Pick any", ConversationPart.Question, "A", "B", "C");
        many.ChoosableOptions = 3;
        var multi = RenderInput(many);

        // The single-choice option is clicked as a whole element, while the multi-choice one is
        // ticked through its checkbox inputs.
        single.Find(".select-option-m1-o2").Click();
        single.Find(".survey-action-button").Click();
        multi.Find(".select-option-m2-o1 input").Change(true);
        multi.Find(".select-option-m2-o3 input").Change(true);
        multi.Find(".survey-action-button").Click();

        // Choices carry option ids, not texts, and the unticked m2-o2 is left out.
        Assert.Equal(["m1-o2"], _replies[0].Choices);
        Assert.Equal(["m2-o1", "m2-o3"], _replies[1].Choices);
    }

    [Fact]
    public void A_cached_reply_is_restored()
    {
        // The cached reply fills the textarea, and sending without typing reuses its text.
        var input = RenderInput(SystemMessage("m1", "Why?"), new ReplyRequest { PreviousMessageId = "m1", Text = "Kept" });

        Assert.Equal("Kept", input.Find("textarea").GetAttribute("value"));
        input.Find(".survey-action-button").Click();
        Assert.Equal("Kept", Assert.Single(_replies).Text);
    }

    [Fact]
    public void Clarify_opens_the_box_and_sends_only_a_non_empty_request()
    {
        var input = RenderInput(SystemMessage("m1", "Why?"));

        // The :has selector picks the button holding the clarify icon; clicking it opens the
        // clarification box.
        input.Find("button:has(.show-clarify-input-button)").Click();
        input.Find(".send-clarification-button").Click();
        Assert.Empty(_clarifications);
        // With an empty box the send button is disabled and the click sent nothing.
        Assert.True(input.Find(".send-clarification-button").HasAttribute("disabled"));

        Type(input, "Meaning?");
        input.Find(".send-clarification-button").Click();

        var clarify = Assert.Single(_clarifications);
        Assert.Equal(("m1", "Meaning?"), (clarify.PreviousMessageId, clarify.Text));
        // Sending a clarification must not also count as a reply.
        Assert.Empty(_replies);
    }

    [Fact]
    public void Flagging_turns_the_icon_solid_and_sends_the_reason_with_details()
    {
        // Two OK answers are queued: one for the flag click and one for submitting the details;
        // both go to the same save URL.
        Api.Answer(HttpStatusCode.OK);
        Api.Answer(HttpStatusCode.OK);
        var bar = Render<MessageActionBar>(p => p.Add(c => c.Model, SystemMessage("m1", "Q?")));

        bar.Find(".flag-message-button-m1").Click();
        // The save runs asynchronously, so the wait polls until the icon switches to the solid
        // "fas" class.
        bar.WaitForAssertion(() => Assert.Contains("fas", bar.Find(".flag-message-icon-m1").ClassList));
        // Picking the "Other" reason opens the details box that Type then fills.
        bar.Find(".flag-message-reason-other-m1").Click();
        Type(bar, "Too vague");
        bar.Find(".flag-message-details-submit-button-m1").Click();

        bar.WaitForAssertion(() => bar.Find(".flag-message-details-thanks-m1"));
        Assert.Equal(2, Api.Requests.Count);
        Assert.All(Api.Requests, r => Assert.Equal("http://api.test/api/flaggedMessage/m1/save", r.Request.RequestUri!.ToString()));
        // Only the second request carries the reason and its details as JSON properties.
        Assert.Contains("\"Reason\":\"Other\"", Api.Requests[1].Body);
        Assert.Contains("\"ReasonDetails\":\"Too vague\"", Api.Requests[1].Body);
        // After submitting, the details menu is closed and the thanks text shows in its place.
        Assert.Empty(bar.FindAll(".flag-message-details-menu-m1"));
    }

    [Fact]
    public void A_failed_flag_leaves_the_icon_light_and_opens_no_details()
    {
        // The queued 500 with a JSON message body makes the only flag request fail.
        Api.Answer(HttpStatusCode.InternalServerError, """{"message":"nope"}""");
        var model = SystemMessage("m1", "Q?");
        var bar = Render<MessageActionBar>(p => p.Add(c => c.Model, model));

        bar.Find(".flag-message-button-m1").Click();

        bar.WaitForAssertion(() => Assert.Single(Api.Requests));
        Assert.Contains("fal", bar.Find(".flag-message-icon-m1").ClassList);
        Assert.Empty(bar.FindAll(".flag-message-details-menu-m1"));
        // A failed save adds no flag to the message's model.
        Assert.Empty(model.FlagInfo.Flags);
    }
}
